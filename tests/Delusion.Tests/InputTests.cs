using Delusion.Example;
using UnityEngine.InputSystem;
using Xunit;

public class InputTests : HostTest
{
    // Interact pressed by name goes through PlayerInput's wiring to DelusionInput.OnInteract and its Interact event;
    // its label follows the device: the keyboard key, then the pad's button after a gamepad press.
    [Fact]
    public void InteractByNameReachesDelusionInputAndLabelFollowsDevice()
    {
        Assert.True(Host.Boot());
        Assert.True(Host.NewGame());
        var input = MonoSingleton<DelusionInput>.Instance;
        int interacts = 0;
        input.Interact += () => interacts++;

        GameHost.Press("Interact");
        Assert.Equal(1, interacts);
        Assert.Equal("E", input.GetInputString("Interact"));
        Assert.Equal("", input.GetInputString("NoSuchAction"));

        InputHost.UseGamepad(true);
        GameHost.Press("Interact");
        Assert.Equal(2, interacts);
        Assert.Equal("X", input.GetInputString("Interact"));
    }
}
