/*
 * Writes an alpha texture and a channel-selection vector into the material of the Image on the
 * same GameObject. It runs in edit mode as well as play mode, once on Awake and again on each Set
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SetAlphaTexture : MonoBehaviour
{

    [SerializeField]
    private Texture2D alphaTexture;
    [SerializeField]
    private Vector3 channel = Vector3.right;

    public Texture2D AlphaTexture
    {
        get { return alphaTexture; }
        set { alphaTexture = value; }
    }

    public Vector3 Channel
    {
        get { return channel; }
        set { channel = value; }
    }

    public Image Image
    {
        get { return GetComponent<Image>(); }
    }

    public void Awake()
    {
        Set(Channel);
    }

    public void Set(Vector3 channel)
    {
        Channel = channel;
        // Nothing is written unless both the texture and an Image component are present.
        if (alphaTexture && Image)
        {
            Image.material.SetTexture("_AlphaTex", alphaTexture);
            Image.material.SetVector("_Channel", Channel);
        }
    }
}
