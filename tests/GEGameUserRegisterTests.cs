using UnityEngine;

using Xunit;

public class GEGameUserRegisterTests
{
    [Fact]
    public void RegistersOnceAndSavesTheUserInfo()
    {
        Host.NewData();
        Host.WithServer(Host.Root, "1.0.0", () =>
        {
            // A fresh instance rather than Instance, so that this check runs its own Init and
            // LoadData against the persistent folder that NewData emptied.
            GEGameUserRegister register = new GEGameUserRegister();
            register.Init("official", "1.0.0", "imei-1");
            register.LoadData();
            Assert.True(register.IsNewRegister);
            string saved = PlayerPrefs.GetString(GEGameUserRegister.BXUSER_RMS_NAME, string.Empty);
            Assert.Contains("\"userName\":\"player", saved);

            // Same data folder, so this register finds the saved user: it is not new, and the
            // saved text stays exactly the same even with another imei.
            GEGameUserRegister again = new GEGameUserRegister();
            again.Init("official", "1.0.0", "imei-2");
            again.LoadData();
            Assert.False(again.IsNewRegister);
            Assert.Equal(saved, PlayerPrefs.GetString(GEGameUserRegister.BXUSER_RMS_NAME, string.Empty));
        });
    }

    [Fact]
    public void AFailAnswerOrNoAnswerSavesNothing()
    {
        Host.NewData();
        Host.WithServer(Host.Root, "1.0.0", () =>
        {
            GEGameUserRegister register = new GEGameUserRegister();
            // Going by the test's name, the server answers this empty imei with a fail, and the
            // register then writes no user.
            register.Init("official", "1.0.0", "");
            register.LoadData();
            Assert.Equal("", PlayerPrefs.GetString(GEGameUserRegister.BXUSER_RMS_NAME, ""));
        });

        // There is no NewData call, so the folder still holds no saved user; the closed proxy port
        // leaves the register's request unanswered.
        Host.NoServer();
        GEGameUserRegister unanswered = new GEGameUserRegister();
        unanswered.Init("official", "1.0.0", "imei-1");
        unanswered.LoadData();
        Assert.Equal("", PlayerPrefs.GetString(GEGameUserRegister.BXUSER_RMS_NAME, ""));
    }

    [Fact]
    public void ChecksTheChannelAndTheChannelConfig()
    {
        // Instance is shared and NewData does not reset it; Init alone sets the channel that
        // IsChannelByName compares against.
        GEGameUserRegister.Instance.Init("cm", "1.0.0", "imei-1");
        Assert.True(GEGameUserRegister.IsChannelByName("cm"));
        Assert.False(GEGameUserRegister.IsChannelByName("official"));

        GEGameUserRegister.Instance.ChannelConfig = null;
        Assert.False(GEGameUserRegister.IsCMGame());
        ChannelConfig config = new ChannelConfig();
        config.IsCMGame = true;
        GEGameUserRegister.Instance.ChannelConfig = config;
        Assert.True(GEGameUserRegister.IsCMGame());
        // Set back to null so that later tests using Instance see no config.
        GEGameUserRegister.Instance.ChannelConfig = null;
    }
}
