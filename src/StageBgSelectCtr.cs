/// <summary>
/// Stage backdrop choice: a choice button (index 1 to 4) closes it, and the view then opens that
/// backdrop's popup.
/// </summary>
public class StageBgSelectCtr : BasePopUp
{
    public void OnClickStage(int index)
    {
        CloseThen(() => DecoratePageManager.Instance.viewController.ShowStagePopup(index));
    }
}
