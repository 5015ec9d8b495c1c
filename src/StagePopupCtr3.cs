/// <summary>
/// Stage backdrop 3: its Yes button closes it, and the view then puts up backdrop 3.
/// </summary>
public class StagePopupCtr3 : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DecoratePageManager.Instance.viewController.StageBgComplete(3));
    }
}
