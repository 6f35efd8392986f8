using Bunit;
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
        JSInterop.Mode = JSRuntimeMode.Loose;
        DefaultWaitTimeout = TimeSpan.FromSeconds(15);
    }

    /// <summary>Clicks the element once it is there, inside the renderer so no render comes between.</summary>
    protected static void Tap(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut, string selector)
    {
        cut.WaitForAssertion(() => cut.Find(selector));
        cut.InvokeAsync(() => cut.Find(selector).Click()).Wait();
    }

    /// <summary>Waits for what no render announces (navigation, downloads, the stand-ins' log).</summary>
    protected static void Eventually(Action assert)
    {
        for (var end = DateTime.Now.AddSeconds(15); ; Thread.Sleep(100))
        {
            try { assert(); return; }
            catch (Exception) when (DateTime.Now < end) { }
        }
    }

    protected string Uri => Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri;
}
