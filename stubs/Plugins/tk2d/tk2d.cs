// Stands in for 2D Toolkit (tk2d): sprite and text components as data, text written to the console, clicks raised by SimulateClick.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField]
    private string _spriteName;

    [field: SerializeField]
    public Color color { get; set; } = Color.white;

    [field: SerializeField]
    public Vector3 scale { get; set; } = Vector3.one;

    public void SetSprite(string spriteName)
    {
        _spriteName = spriteName;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [field: SerializeField]
    public Vector2 dimensions { get; set; }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
    [field: SerializeField]
    public Vector2 dimensions { get; set; }
}

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField]
    private string _text = "";

    // Each new text is shown on the console, the only screen here, as "[object name] text".
    public string text
    {
        get { return _text; }
        set
        {
            if (value != _text)
            {
                Console.WriteLine("[" + gameObject.name + "] " + value);
            }
            _text = value;
        }
    }

    [field: SerializeField]
    public Color color { get; set; } = Color.white;

    [field: SerializeField]
    public Vector3 scale { get; set; } = Vector3.one;

    // No mesh is built here; the text is already on the console.
    public void ForceBuild()
    {
    }
}

public class tk2dCameraAnchor : MonoBehaviour
{
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    public event Action OnClick;

    // Stand-in for a pointer click: fires OnClick, then sends the named message to the target object.
    // A disabled item or one on an inactive object takes no click.
    public void SimulateClick()
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }
        if (OnClick != null)
        {
            OnClick();
        }
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
        {
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
        }
    }
}

public class tk2dUITextInput : MonoBehaviour
{
    [SerializeField]
    private string _text = "";
    private bool _isFocus;

    // The text mesh that shows what is typed.
    public tk2dTextMesh inputLabel;

    public string Text
    {
        get { return _text; }
        set
        {
            _text = value;
            if (inputLabel != null)
            {
                inputLabel.text = value;
            }
        }
    }

    public void SetFocus()
    {
        _isFocus = true;
    }

    // Public because the game's code calls it.
    public void InputDeselected()
    {
        _isFocus = false;
    }
}
