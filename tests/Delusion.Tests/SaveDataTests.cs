using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class SaveDataTests
{
    // A saveable object keeps its scene default until one of its values changes; the state then goes into the
    // save file through BinaryFormatter, as DelusionSave writes it.
    [Fact]
    public void StateMarksChangeAndSurvivesTheSaveFormatter()
    {
        var data = new SaveData();
        Assert.False(data.CheckDefaultChanged());
        data.ChangeValue(7);
        data.ToggleActivate(true);

        var stream = new MemoryStream();
#pragma warning disable SYSLIB0011
        new BinaryFormatter().Serialize(stream, data);
        stream.Position = 0;
        var back = (SaveData)new BinaryFormatter().Deserialize(stream);
#pragma warning restore SYSLIB0011
        Assert.True(back.CheckDefaultChanged());
        Assert.True(back.IsActive());
        Assert.Equal(7, back.ReturnInt());
    }
}
