/// <summary>
/// The five-step checklist (levels 1, 2, 3 and 5): DecorateCheckListPopup with step6 and step7
/// left empty, since those levels never set STEP_6 or STEP_7.
/// </summary>
public class CheckListPopup : DecorateCheckListPopup
{
}
