/// <summary>
/// Stage backdrop 2: its Yes button closes it, and the view then puts up backdrop 2.
/// </summary>
public class StagePopupCtr2 : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DecoratePageManager.Instance.viewController.StageBgComplete(2));
    }
}
