/// <summary>
/// A TutorialCashierButton under its own type name, adding no members.
/// </summary>
public class TutorialDeliveryButton : TutorialCashierButton
{
}
