/*
 * Tests drive both COM classes and check what the server wrote to a state file, whose path reaches
 * it through the SPAREKEY_STATE environment variable. xUnit makes a new instance for each test, so
 * config and received start fresh every time, while the state file is shared. The event tests
 * attach handlers through Events; each handler records its name, whether the sender is this test's
 * config, and the property name. The order of received is then compared, which checks which sinks
 * were advised when a notification fired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DPTokensSpareKeyLib;
using Xunit;

public class SpareKeyTests
{
    class Answer : SpareKeyAnswerModel
    {
    }

    /// <summary>
    /// GetTempFileName creates an empty file, so State returns no lines before anything is saved.
    /// </summary>
    static readonly string StatePath = Path.GetTempFileName();

    static SpareKeyTests()
    {
        // Setting the variable in the static constructor puts it in place before any instance
        // field creates a config provider.
        Environment.SetEnvironmentVariable("SPAREKEY_STATE", StatePath);
    }

    static string[] State() => File.ReadAllLines(StatePath);

    /// <summary>
    /// The runtime's part, which Mono leaves out: the event provider that the event interface names.
    /// </summary>
    static _ISpareKeyProviderNotify_Event Events(object comObject)
    {
        var attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(_ISpareKeyProviderNotify_Event), typeof(ComEventInterfaceAttribute));
        return (_ISpareKeyProviderNotify_Event)Activator.CreateInstance(attribute.EventProvider, comObject);
    }

    readonly SpareKeyConfigProvider config = new SpareKeyConfigProvider();
    readonly List<string> received = new List<string>();

    /// <summary>
    /// Each call builds a new delegate, and sender == config compares references, so "config" means
    /// the sender is this test's own object.
    /// </summary>
    _ISpareKeyProviderNotify_OnPropertyChangedEventHandler Handler(string name) => (sender, property) => received.Add(name + (sender == config ? " config " : " other ") + property);

    [Fact]
    public void ConfigProviderChoicesReachTheServer()
    {
        config.SaveQuestion(2, true);
        config.SaveCustomQuestion(0, false, "Pet's name", 7);
        config.SaveDomain((int)DOMAIN_TYPE.BIOS, true);
        // Each save adds one line; the custom line carries the false flag as 0, then thread id 7,
        // with the text last.
        Assert.Equal(new[] { "question 2", "custom 0 0 7 Pet's name", "domain 3" }, State());
        config.SaveQuestion(2, false);
        config.RestoreDefaults();
        // Clearing question 2 and restoring defaults leaves the file empty.
        Assert.Empty(State());
    }

    [Fact]
    public void SpareKeyProviderEnrollsDeletesAndGivesTheLayout()
    {
        SpareKeyProvider provider = new SpareKeyProvider();
        provider.Enroll(9, new SpareKeyAnswerModel[] { new Answer(), new Answer() });
        Assert.Contains("enrolled 9 ?", State());
        provider.Delete();
        Assert.DoesNotContain(State(), line => line.StartsWith("enrolled"));
        Assert.Equal(0x04090409u, provider.GetKeyboardLayout(9));
    }

    [Fact]
    public void RemovingOneOfTwoHandlersLeavesTheOther()
    {
        var events = Events(config);
        var first = Handler("first");
        events.add_OnPropertyChanged(first);
        events.add_OnPropertyChanged(Handler("second"));
        config.SaveDomain(1, true);
        events.remove_OnPropertyChanged(first);
        config.RestoreDefaults();
        // "first" misses the Defaults notification because it was removed before RestoreDefaults,
        // while "second" gets both, in order.
        Assert.Equal(new[] { "first config Domains", "second config Domains", "second config Defaults" }, received);
    }

    [Fact]
    public void RemovingAHandlerNeverAddedChangesNothing()
    {
        var events = Events(config);
        // Removing a delegate that was never added does nothing, both before any add and after
        // one.
        events.remove_OnPropertyChanged(Handler("never"));
        events.add_OnPropertyChanged(Handler("added"));
        events.remove_OnPropertyChanged(Handler("never"));
        config.RestoreDefaults();
        Assert.Equal(new[] { "added config Defaults" }, received);
    }

    [Fact]
    public void AnAddAfterTheLastRemoveLooksTheConnectionPointUpAgain()
    {
        var events = Events(config);
        var first = Handler("first");
        events.add_OnPropertyChanged(first);
        events.remove_OnPropertyChanged(first);
        // With no sink advised, this notification reaches nobody; the next add advises again.
        config.RestoreDefaults();
        events.add_OnPropertyChanged(Handler("again"));
        config.RestoreDefaults();
        Assert.Equal(new[] { "again config Defaults" }, received);
    }

    [Fact]
    public void NoHandlerReceivesAfterDispose()
    {
        var events = Events(config);
        events.add_OnPropertyChanged(Handler("first"));
        events.add_OnPropertyChanged(Handler("second"));
        ((IDisposable)events).Dispose();
        config.RestoreDefaults();
        Assert.Empty(received);
    }
}
