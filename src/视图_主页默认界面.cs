using UnityEngine;

/// <summary>The home screen, shown once the player is signed in.</summary>
public class 视图_主页默认界面 : BaseViewModel<视图_主页默认界面>
{
    /// <summary>Keeps the game's token for later calls (PlayerPrefs "Token") and shows the home screen.</summary>
    public void OnUserLoginSuccess(NetworkFactory.DiscuzLoginResponse response)
    {
        PlayerPrefs.SetString("Token", response.Token);
        View.Show(false);
    }
}
