/// <summary>
/// Dress-up necklace popup: its Yes button closes it, and the view then completes the step.
/// </summary>
public class NecklacePopup : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DressupPageManager.Instance.gameViewController.NecklaceComplete());
    }
}
