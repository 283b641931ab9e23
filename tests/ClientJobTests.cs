using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1–13: the client's panels, run from Splash through the console.</summary>
public class ClientJobTests
{
    [Fact]
    public void Start_SpawnsManagersOnceAndShowsRememberedLogin()
    {
        using (var c = new Host())
        {
            c.Login();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
            c.Until(() => Host.Shown("LoginPanel") || Host.Shown("UserInfoPanel"));
            Assert.Single(Object.FindObjectsOfType<MainManager>());
            Assert.Equal("hospital", PlayerPrefs.GetString("userName"));
        }
    }
}
