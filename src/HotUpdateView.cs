/*
 * Shows hot-update download progress on a slider. The value is the sum of HotUpdate's per-item
 * progress values divided by its totalProgress, so entries 0.5 and 1.5 over a total of 4 give 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 更新界面
/// </summary>
public class HotUpdateView : BaseView
{
    private Slider loading;
    private GameObject downloadProgress;

    private void Awake()
    {
        loading = this.GetChildComponent<Slider>("bottom/slider", false);
        downloadProgress = GetChild("bottom", true);
        // The progress bar is shown only while the "DataInit" key is absent from ES3 storage.
        downloadProgress.SetActive(!ES3.KeyExists("DataInit"));
    }

    private void Update()
    {
        if (HotUpdate.Get().addProgressArray == null || HotUpdate.Get().addProgressArray.Length == 0)
            return;
        float sum = 0;
        for (int i = 0; i < HotUpdate.Get().addProgressArray.Length; i++)
        {
            sum += HotUpdate.Get().addProgressArray[i];
        }
        float value = sum / HotUpdate.Get().totalProgress;
        if (loading.value <= value)
            loading.value = value;//进度条只做正向变化
    }
}
