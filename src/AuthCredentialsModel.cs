using System;

[Serializable]
public class AuthCredentialsModel
{
    public string Fullname;
    public string Title;
    public int TitleIndex = -1;
    public float TotalDonated;
    public string ProfilePic;
    public string AccessToken;
    public string RefreshToken;
    /// <summary>
    /// Unix time in seconds at which AccessToken expires.
    /// </summary>
    public int Expiration;
}
