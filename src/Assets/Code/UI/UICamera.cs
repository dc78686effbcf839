using Assets.Code.Generic;

namespace Assets.Code.UI
{
    /// <summary>
    /// The camera that draws the 2D interface. It carries the audio listener while no in-game camera
    /// has one, so scene changes add or remove the listener on it.
    /// </summary>
    public class UICamera : Monosingleton<UICamera>
    {
    }
}
