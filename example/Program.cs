/*
 * The library's example: creates both classes, prints their property-change notifications and runs the
 * commands given as arguments, in order.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using DPTokensSpareKeyLib;

/// <summary>
/// Empty class; the enroll command passes instances of it as the answer objects.
/// </summary>
class Answer : SpareKeyAnswerModel
{
}

static class Program
{
    /// <summary>
    /// The runtime's part, which Mono leaves out: the event provider that the event interface names.
    /// </summary>
    static _ISpareKeyProviderNotify_Event Events(object comObject)
    {
        // The provider type is read from the attribute because the provider class is internal to
        // the library; it is then built around the given COM object.
        var attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(_ISpareKeyProviderNotify_Event), typeof(ComEventInterfaceAttribute));
        return (_ISpareKeyProviderNotify_Event)Activator.CreateInstance(attribute.EventProvider, comObject);
    }

    static void Main(string[] args)
    {
        SpareKeyConfigProvider config = new SpareKeyConfigProvider();
        SpareKeyProvider provider = new SpareKeyProvider();
        // This id is the uint argument to SaveCustomQuestion, Enroll and GetKeyboardLayout.
        uint threadId = (uint)Environment.CurrentManagedThreadId;
        _ISpareKeyProviderNotify_OnPropertyChangedEventHandler handler = (sender, name) => Console.WriteLine(sender.GetType().Name + ": " + name);
        // There is one event provider per COM object, and both share the handler, so each printed
        // line starts with the sender's type name.
        _ISpareKeyProviderNotify_Event[] events = { Events(config), Events(provider) };
        foreach (var e in events)
            e.add_OnPropertyChanged(handler);
        foreach (string arg in args)
        {
            // Splitting into at most four parts lets custom question text contain colons, so
            // "custom:0:1:a:b" gives the text "a:b"; a missing part throws, and only "1" counts as
            // true.
            string[] part = arg.Split(new[] { ':' }, 4);
            DOMAIN_TYPE domain;
            switch (part[0])
            {
                case "question": config.SaveQuestion(int.Parse(part[1]), part[2] == "1"); break;
                case "custom": config.SaveCustomQuestion(int.Parse(part[1]), part[2] == "1", part[3], threadId); break;
                case "domain":
                    // Enum.TryParse takes a DOMAIN_TYPE name or a numeric string.
                    if (Enum.TryParse(part[1], out domain))
                        config.SaveDomain((int)domain, part[2] == "1");
                    else
                        Console.WriteLine("unknown domain: " + part[1]);
                    break;
                case "defaults": config.RestoreDefaults(); break;
                // "enroll:N" builds N answers, and "enroll:0" passes an empty array.
                case "enroll": provider.Enroll(threadId, Enumerable.Range(0, int.Parse(part[1])).Select(i => (SpareKeyAnswerModel)new Answer()).ToArray()); break;
                case "delete": provider.Delete(); break;
                // X8 prints the layout as eight hex digits, so 0x04090409 appears as "04090409".
                case "layout": Console.WriteLine("layout: " + provider.GetKeyboardLayout(threadId).ToString("X8")); break;
                default: Console.WriteLine("unknown command: " + arg); break;
            }
        }
        // The handler is removed first, and Dispose then unadvises any sinks still advised and
        // releases the connection point.
        foreach (var e in events)
        {
            e.remove_OnPropertyChanged(handler);
            ((IDisposable)e).Dispose();
        }
    }
}
