/*
 * A popup whose confirm button closes it; each close then tells the stage view controller to run
 * its second photo completion step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DrinkSelectPopupController : BasePopUp {

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        onCloseEvent.AddListener(() =>
        {
            StagePageManager.Instance.viewController.PhotoComplete_2();
        });
    }

    public void OnClickYes()
    {
        Close();
    }
}
