using System;
using UnityEngine;

public static class SerializeHelper
{
    /// <summary>
    /// Decodes base64 PNG or JPG data; the 2x2 texture is resized by LoadImage.
    /// </summary>
    public static Texture2D Base64ToTexture2D(string encoding)
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(Convert.FromBase64String(encoding));
        return tex;
    }
}
