/// <summary>
/// Stage backdrop 4: its Yes button closes it, and the view then puts up backdrop 4.
/// </summary>
public class StagePopupCtr4 : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DecoratePageManager.Instance.viewController.StageBgComplete(4));
    }
}
