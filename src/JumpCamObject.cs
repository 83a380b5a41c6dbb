using UnityEngine;

/// <summary>
/// Base class with empty virtual hooks Init, InitJump and EndJump for subclasses to override.
/// </summary>
public class JumpCamObject : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    public virtual void Init()
    {
    }

    public virtual void InitJump()
    {
    }

    public virtual void EndJump()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
