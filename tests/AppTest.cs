using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Tormeria.Maps.Stubs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tormeria.Maps.Tests;

/// <summary>The stand-ins, started in this process on their own ports.</summary>
public static class StubRunner
{
    public const string Store = "http://localhost:35648/mapstore/";
    public const string Server = "http://localhost:35648/";
    static WebApplication app;

    public static void Start()
    {
        // Only the first call starts the host. Later tests reuse it and the same working copy of
        // the store.
        if (app != null) return;
        app = StubHost.Build(Array.Empty<string>());
        app.StartAsync().GetAwaiter().GetResult();
    }

    public static void Stop()
    {
        app?.StopAsync().GetAwaiter().GetResult();
        app = null;
    }

    public static Kore NewKore() => new Kore { MapStoreBase = Store, ServerURL = Server };
}

/// <summary>
/// Clicks and typing that wait until the component's handler has run.
/// </summary>
public static class Ui
{
    /// <summary>
    /// Returns the first match that passes the optional filter. First throws when none does, which
    /// WaitForAssertion treats as "not yet" and retries.
    /// </summary>
    static IElement Pick(IRenderedComponent<IComponent> cut, string selector, Func<IElement, bool> which) =>
        cut.FindAll(selector).First(e => which == null || which(e));

    public static void Tap(this IRenderedComponent<IComponent> cut, string selector, Func<IElement, bool> which = null)
    {
        cut.WaitForAssertion(() => Pick(cut, selector, which));
        // Waits until the element exists, then clicks it inside InvokeAsync. Wait blocks until the
        // async handler has finished.
        cut.InvokeAsync(() => Pick(cut, selector, which).ClickAsync(new MouseEventArgs())).Wait();
    }

    public static void Type(this IRenderedComponent<IComponent> cut, string selector, string value, Func<IElement, bool> which = null)
    {
        cut.WaitForAssertion(() => Pick(cut, selector, which));
        // ChangeAsync raises onchange, which is the event the pages' binders listen to.
        cut.InvokeAsync(() => Pick(cut, selector, which).ChangeAsync(new ChangeEventArgs { Value = value })).Wait();
    }
}

/// <summary>
/// Components get the one Kore as Program.cs joins it; the stand-ins answer over HTTP.
/// </summary>
public abstract class AppTest : BunitContext
{
    protected readonly Kore kore;

    protected AppTest()
    {
        StubRunner.Start();
        kore = StubRunner.NewKore();
        Kore.kore = kore;
        Services.AddSingleton(kore);
        // In loose mode, JavaScript calls that have no setup return default values instead of
        // failing the test.
        JSInterop.Mode = JSRuntimeMode.Loose;
        DefaultWaitTimeout = TimeSpan.FromSeconds(15);
    }

    /// <summary>Waits for what no render announces (navigation, downloads, the stand-ins' log).</summary>
    protected static void Eventually(Action assert)
    {
        // Retries every 100 milliseconds for up to 15 seconds. After the deadline the exception
        // filter no longer matches, so the last failure propagates to the test.
        for (var end = DateTime.Now.AddSeconds(15); ; Thread.Sleep(100))
        {
            try { assert(); return; }
            catch (Exception) when (DateTime.Now < end) { }
        }
    }

    protected string Uri => Services.GetRequiredService<NavigationManager>().Uri;
}
