using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Tormeria.Maps;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// One Kore for the whole app: DefinedMap.GenID reads Kore.kore, the pages inject it.
var kore = new Kore();
kore.MapStoreBase = builder.Configuration["MapStoreBase"] ?? kore.MapStoreBase;
kore.ServerURL = builder.Configuration["ServerURL"] ?? kore.ServerURL;
Kore.kore = kore;
builder.Services.AddSingleton(kore);

await builder.Build().RunAsync();
