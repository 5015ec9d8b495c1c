/// <summary>
/// Dress-up decoration popup: its Yes button closes it, and the view then completes the step.
/// </summary>
public class DecoratePopupController : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DressupPageManager.Instance.gameViewController.DecorateComplete());
    }
}
