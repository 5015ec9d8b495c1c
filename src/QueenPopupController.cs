/*
 * A popup whose confirm button closes it, and each close starts the story view through the stage
 * page manager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class QueenPopupController : BasePopUp {

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        onCloseEvent.AddListener(()=> {
            StagePageManager.Instance.StartStoryView();
        });
    }

    public void OnClickYes()
    {
        Close();
    }
}
