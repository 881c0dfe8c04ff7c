public enum InputState
{
    None,
    Pressed,
    Held,
    Released
}
