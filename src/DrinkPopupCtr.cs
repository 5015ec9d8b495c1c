/// <summary>
/// Party drink popup: its Yes button closes it, and the view then completes the step.
/// </summary>
public class DrinkPopupCtr : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DecoratePageManager.Instance.viewController.DrinkComplete());
    }
}
