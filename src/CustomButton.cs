/// <summary>
/// A button of the main screen's menu bars.
/// </summary>
public class CustomButton : UIButton
{
}
