// Stand-in for 2D Toolkit (tk2d). Nothing is drawn: the components hold the text, sprite id and colour the game
// sets, and a button raises its down and up events when the host sends it OnMouseDown and OnMouseUp.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
}

public class tk2dSprite : MonoBehaviour
{
    public int spriteId;
    public Color color;
}

public class tk2dCamera : MonoBehaviour
{
}

public class tk2dButton : MonoBehaviour
{
    public delegate void ButtonHandlerDelegate(tk2dButton source);

    public event ButtonHandlerDelegate ButtonDownEvent, ButtonUpEvent;

    void OnMouseDown()
    {
        ButtonDownEvent?.Invoke(this);
    }

    void OnMouseUp()
    {
        ButtonUpEvent?.Invoke(this);
    }
}
