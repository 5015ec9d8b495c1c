/// <summary>
/// Stage backdrop 1: its Yes button closes it, and the view then puts up backdrop 1.
/// </summary>
public class StagePopupCtr1 : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DecoratePageManager.Instance.viewController.StageBgComplete(1));
    }
}
