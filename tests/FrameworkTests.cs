using System.Collections.Generic;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void GameStateListsComeBackFromASavedSlotAndGameWideStateIsShared()
    {
        GameHarness.NewDataDir();
        GameStateController.instance.loadGameSlot(1, null);
        var list = new GameStateList("tm_7", false);
        list.reset();
        list.pushState("Ace");
        list.pushState(3);
        list.pushState(2.5f);
        list.pushState(true);
        list.save();
        GameStateController.setGameWideStringForKey("GameSave_1_TeamName", "Owls");
        GameStateController.save();

        GameStateController.instance.loadGameSlot(2, null);
        Assert.Equal(0, new GameStateList("tm_7", false).stateCount());
        Assert.Equal("Owls", GameStateController.gameWideStringForKey("GameSave_1_TeamName"));

        GameStateController.instance.loadGameSlot(1, null);
        var read = new GameStateList("tm_7", false);
        Assert.Equal("Ace", read.nextString());
        Assert.Equal(3, read.nextInt());
        Assert.Equal(2.5f, read.nextFloat());
        Assert.True(read.nextBool());
        Assert.Equal(-1, read.nextInt(-1));
    }

    [Fact]
    public void NarrativeCommandSplitsAsTheProcessorReadsIt()
    {
        var command = new Command(null);
        command.setNarrativeCommand("roll:RandomResult 2 5");
        Assert.Equal(new[] { "roll:", "RandomResult", "2", "5" }, new[] { command[0], command[1], command[2], command[3] });
        Assert.Equal(4, command.argCount);

        command.setNarrativeCommand("showIf: luck>4 \"You feel lucky, coach.\"");
        Assert.Equal(3, command.argCount);
        Assert.Equal("You feel lucky, coach.", command[2]);
    }

    [Fact]
    public void LogicEvaluatorReadsNarrativeConditions()
    {
        var context = new Dictionary<string, int> { { "luck", 5 }, { "gold", 2 } };
        var evaluator = new LogicEvaluator();
        System.Func<string, int> lookup = key => context.TryGetValue(key, out var v) ? v : 0;
        Assert.Equal(1, evaluator.evaluateString("luck>4&&(gold+2)*3>=12", lookup));
        Assert.Equal(0, evaluator.evaluateString("luck=5&&!gold||missing!=0", lookup));
        Assert.Equal(9, evaluator.evaluateString("luck+gold*2", lookup));
    }
}
