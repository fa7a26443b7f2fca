/*
 * Preloads the game's views during startup and shows the progress on a slider. Awake starts the
 * PreLoad coroutine, which creates one view or batch per frame and raises targetValue by 1/16
 * after each. Update eases the slider toward that target. The slider's change listener calls
 * OnPreLoadFinished once the value reaches 0.99, which opens the menu scene and view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 加载界面
/// </summary>
public class LoadingView : BaseView
{
    private Slider loading;
    
    private void Awake()
    {
        loading = this.GetChildComponent<Slider>("bottom/slider", false);
        loading.onValueChanged.AddListener((float value) =>
        {
            // Update only lerps toward the target, so the slider approaches 1 without reliably
            // landing on it, and the 0.99 threshold ends loading instead. isComplete stops the
            // finish from running again while the value keeps changing. The step before last only
            // targets 0.9375, so the threshold is passed only after the last view has been
            // preloaded.
            if (value >= 0.99f && !isComplete)
            {
                StopCoroutine(PreLoad());
                isComplete = true;
                OnPreLoadFinished();
            }
                
        });

        StartCoroutine(PreLoad());
    }

    private void Update()
    {
        // Each frame closes a deltaTime fraction of the remaining gap, which is about 1.7% of it
        // at 60 fps.
        loading.value = Mathf.Lerp(loading.value, targetValue, Time.deltaTime);//t进度条平滑过渡
    }

    private float targetValue;
    private bool isComplete;
    private IEnumerator PreLoad()
    {
        // Each wait yields until the end of the frame, which spreads the creation work over
        // separate frames.
        yield return new WaitForEndOfFrame();
        UIManager.Get().PreCreateView(UI_Type_Enum.E_Battle, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.0625f;
        List<BaseView> views = new List<BaseView>();
        // Creates and then destroys 160 card items in one step, and the list keeps them so the
        // second loop can reach each one.
        for (int i = 0; i < 160; i++)
        {
            views.Add(UIManager.Get().PreCreateView(UI_Type_Enum.E_CardItem, false));
        }          
        for (int i = 0; i < 160; i++)
        {
            views[i].Destroy(true, false);
        }
        yield return new WaitForEndOfFrame();
        targetValue = 0.125f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_CardInventory, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.1875f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_CardPackage, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.25f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_DailyReward, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.3125f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_Game, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.375f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_Lottery, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.4375f;
        // The same list is emptied and reused for the 150 map items.
        views.Clear();
        for (int i = 0; i < 150; i++)
        {
            views.Add(UIManager.Get().PreCreateView(UI_Type_Enum.E_MapItem, false));
        }
        for (int i = 0; i < 150; i++)
        {
            views[i].Destroy(true, false);
        }
        yield return new WaitForEndOfFrame();
        targetValue = 0.5f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_Map, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.5625f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_Menu, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.625f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_OpenPackage, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.6875f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_Prepare, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.75f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_SignIn, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.8125f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_Store, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.875f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_TimeLimitedGift, true);
        yield return new WaitForEndOfFrame();
        targetValue = 0.9375f;
        UIManager.Get().PreCreateView(UI_Type_Enum.E_TimeLimitedPackage, true);
        yield return new WaitForEndOfFrame();
        // This final target is the only one above 0.99, so it is what lets the slider trigger
        // OnPreLoadFinished.
        targetValue = 1f;
        yield break;
    }

    /// <summary>
    /// 预加载完成
    /// </summary>
    private void OnPreLoadFinished()
    {
        // Called once from the slider listener, and the loading view removes itself after handing
        // over to the menu.
        LoadingManager.Get().LoadNextScene( "scene_menu");
        UIManager.Get().CreateView(UI_Type_Enum.E_Menu);
        Destroy(gameObject, true);
    }
}
