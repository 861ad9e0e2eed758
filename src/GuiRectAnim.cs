/// <summary>
/// A GUI rect (buttons, panels) that slides in and out like GuiAnim.
/// </summary>
public class GuiRectAnim : GuiAnim
{
}
