using Delusion.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : HostTest
{
    // Start: the title menu after the logos and intro video, its texts from the menu table; then the first slot
    // (empty: the difficulty screen), normal difficulty, and the main play scene runs with the player in it.
    [Fact]
    public void BootsToTitleAndStartsANewGameOnTheFirstSlot()
    {
        Assert.True(Host.Boot());
        Assert.Equal(DelusionManager.GameState.PREGAME, GameHost.State);
        Assert.True(MonoSingleton<DelusionMenu>.Instance.titleScreen.activeInHierarchy);
        Assert.Equal("DelusionMenu", SceneManager.GetActiveScene().name);
        Assert.Contains("Canvases/MenuCanvas/TitleScreen/PlayButton/Text: PLAY", GameHost.Screen());
        Assert.Contains("Canvases/MenuCanvas/TitleScreen/QuitButton/Text: QUIT", GameHost.Screen());

        Assert.True(GameHost.Click("PlayButton"));
        Assert.Contains("Canvases/MenuCanvas/LoadScreen/SlotOne/Text: EMPTY SLOT", GameHost.Screen());
        Assert.True(GameHost.Click("SlotOne"));
        Assert.True(MonoSingleton<DelusionMenu>.Instance.difficultyScreen.activeInHierarchy);
        Assert.Contains("Canvases/MenuCanvas/DifficultyScreen/Heading: CHOOSE YOUR DIFFICULTY", GameHost.Screen());
        Assert.True(GameHost.Click("NormalMode"));

        Assert.True(GameHost.RunUntil(() => Host.InGame, 30f));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.Equal("DelusionMain", SceneManager.GetActiveScene().name);
        Assert.Equal(SaveSlot.Save1, MonoSingleton<DelusionSave>.Instance.saveSlot);
        Assert.False(MonoSingleton<DelusionStats>.Instance.characterStats.charHardMode);
        Assert.NotNull(GameObject.Find("DreadPlayer"));
        Assert.Same(Camera.main.gameObject, GameObject.Find("PlayerCamera"));
    }
}
