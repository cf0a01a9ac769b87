using UnityEngine;
using UnityEngine.UI;

public class RawImageScroll : MonoBehaviour
{
    public Vector2 scrollDir;
    public float scrollSpeed;

    public RawImage _image;

    // Use this for initialization
    void Start()
    {
        _image = GetComponent<RawImage>();
    }

    // Update is called once per frame
    void Update()
    {
        // Offsetting the uvRect scrolls a texture that must be set to wrap.
        Rect newUVRect = _image.uvRect;//Allow scrolling
        newUVRect.x += scrollDir.x * scrollSpeed * Time.deltaTime;
        newUVRect.y += scrollDir.y * scrollSpeed * Time.deltaTime;
        _image.uvRect = newUVRect;
    }
}
