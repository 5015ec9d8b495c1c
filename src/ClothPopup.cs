/// <summary>
/// Dress-up cloth popup: its Yes button closes it, and the view then completes the step.
/// </summary>
public class ClothPopup : BasePopUp
{
    public void OnClickYes()
    {
        CloseThen(() => DressupPageManager.Instance.gameViewController.ClothComplete());
    }
}
