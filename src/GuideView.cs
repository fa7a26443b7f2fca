/*
 * Runs a numbered tutorial in which child N+1 of this view is the panel for step N. The step N is
 * DataManager's GuideIndex, which is saved with ES3 under "GuideIndex" after each advance. Awake
 * hooks each panel's "btn" to GuideNextStep. That method hides the current panel, sends a
 * notification or opens another view, advances and saves the index, and shows the next panel.
 * Steps 2, 4 and 18 instead wait for OnGuideNotifycation, whose coroutine shows their panel after
 * a delay. GameManager.IsGuiding stays true from OnInit until CloseView.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 引导界面
/// </summary>
public class GuideView : BaseView
{
    /// <summary>
    /// Slot i-1 holds the button of child i. Slot 2 stays empty because child 3, the panel for step
    /// 2, gets no click handler and advances only through OnGuideNotifycation.
    /// </summary>
    private Button[] guidebtn=new Button[24];
    private GameObject guidemask;
 
    private GameObject guide21par;

    private void Awake()
    {
        // Child 0 is the shared mask, and the step panels start at child 1.
        guidemask = transform.GetChild(0).gameObject;

        for (int i = 1; i < 25; i++)
        {
            if(i!=3)
            {
                guidebtn[i-1] = transform.GetChild(i).Find("btn").GetComponent<Button>();
                guidebtn[i - 1].onClick.AddListener(() =>
                {
                    GuideNextStep();
                });
            }  
        }
        // The "par" object under child 21, which is step 20's panel, is turned on and off by
        // ShowView and HideView along with the view.
        guide21par = transform.GetChild(21).Find("par").gameObject;
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(GuideViewAction).Name);
    }

    protected override void OnInit()
    {
        GameManager.Get().IsGuiding = true;
        // Resumes at the saved step, so GuideIndex 5 shows child 6.
        transform.GetChild(DataManager.Get().GuideIndex + 1).gameObject.SetActive(true);
        // Step 20 starts without the mask, just as case 19 hides it when moving into that step.
        guidemask.SetActive(DataManager.Get().GuideIndex != 20);
    }

    public override void ShowView()
    {
        base.ShowView();
        guide21par.SetActive(true);  
    }

    public override void HideView()
    {
        base.HideView();
        guide21par.SetActive(false);
    }

    public override void CloseView()
    {
        base.CloseView();
        GameManager.Get().IsGuiding = false;
    }

    /// <summary>
    /// 下一步
    /// </summary>
    private void GuideNextStep()
    {
        // Hides the panel of the step that just finished before the index changes.
        transform.GetChild(DataManager.Get().GuideIndex + 1).gameObject.SetActive(false);
        switch (DataManager.Get().GuideIndex)
        {
            case 0:
            case 1:
            case 3:
            case 4:
            case 5:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 15:
            case 16:
            case 17:
            case 18:
            case 21:
            case 22:
                UINotify.Get().SendNotification(UIEvent.OnGuideNotifycation);
                break;
            case 6:
                UIManager.Get().CreateView(UI_Type_Enum.E_CardInventory);
                break;
            case 14:
                UIManager.Get().CreateView(UI_Type_Enum.E_Map);
                break;
            case 19:
                guidemask.SetActive(false);
                UINotify.Get().SendNotification(UIEvent.OnGuideNotifycation);
                break;
            case 20:
                guidemask.SetActive(true);
                UIManager.Get().CreateView(UI_Type_Enum.E_Battle);
                break;
            case 23:
                UINotify.Get().SendNotification(UIEvent.OnGuideNotifycation);
                Destroy(gameObject, true);          
                break;
        }
        // The increment and save come after the switch, so the cases above see the step that just
        // finished.
        DataManager.Get().GuideIndex += 1;
        ES3.Save("GuideIndex", DataManager.Get().GuideIndex);

        // No panel is shown here for new steps 4 and 18, because OnGuideNotifycation opens their
        // panels after a delay. None is shown for 24 either, since the view was already destroyed
        // at step 23 and there is no step panel past it.
        if (DataManager.Get().GuideIndex != 4&& DataManager.Get().GuideIndex != 18&& DataManager.Get().GuideIndex!= 24)
            transform.GetChild(DataManager.Get().GuideIndex + 1).gameObject.SetActive(true);
    }

    public void OnGuideNotifycation()
    {
        // Only steps 2, 4 and 18 react, and every other step ignores the notification.
        switch (DataManager.Get().GuideIndex)
        {
            case 2:
                // Hides step 2's panel at once, and step 3's panel appears 2.5 seconds later.
                transform.GetChild(3).gameObject.SetActive(false);
                StartCoroutine(OnGuideNotifycationDelay(2.5f));
                break;
            case 4:
                StartCoroutine(OnGuideNotifycationDelay(0.5f));
                break;
            case 18:
                StartCoroutine(OnGuideNotifycationDelay(1.767f));
                break;
        }
    }

    private IEnumerator OnGuideNotifycationDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // GuideIndex is read again after the wait, so the panel shown depends on the step at that
        // moment.
        switch (DataManager.Get().GuideIndex)
        {
            case 2:
                transform.GetChild(4).gameObject.SetActive(true);
                // Step 2 has no button, so it advances here, while steps 4 and 18 still advance
                // through their own buttons.
                DataManager.Get().GuideIndex += 1;
                ES3.Save("GuideIndex", DataManager.Get().GuideIndex);
                break;
            case 4:
                transform.GetChild(5).gameObject.SetActive(true);
                break;
            case 18:
                transform.GetChild(19).gameObject.SetActive(true);
                break;
        }
        yield break;
    }


}
