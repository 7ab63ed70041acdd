// The start: plays the host's part for the plug-in and a 10-slot pile. Arguments: [--without-dsp] N F
using System;
using System.Globalization;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using DynamicStoragePiles;
using UnityEngine;

string[] numbers = args.Where(arg => arg != "--without-dsp").ToArray();
// Equal lengths mean --without-dsp was absent, so the plug-in is registered before Awake sees it.
if (numbers.Length == args.Length)
{
    Chainloader.PluginInfos["com.maxsch.valheim.DynamicStoragePiles"] = new PluginInfo();
}

RennoFen.Plugin plugin = new GameObject().AddComponent<RennoFen.Plugin>();
VisualStack pile = new GameObject().AddComponent<VisualStack>();
pile.inventory = new Inventory(10);
for (int i = 0; i < int.Parse(numbers[0]); i++)
{
    pile.inventory.AddItem();
}

// Parsing with the invariant culture reads "0.5" the same under any locale.
float fill = float.Parse(numbers[1], CultureInfo.InvariantCulture);
pile.SetVisualsActive(fill);
Console.WriteLine("The pile shows " + pile.ShownPercentage);
pile.inventory.AddItem();
// This resumes any coroutine started by the first call, so the print reflects the inventory after
// the added item.
MonoBehaviour.EndFrame();
Console.WriteLine("One item added, next frame it shows " + pile.ShownPercentage);
// Destroy calls the plug-in's OnDestroy, so the next call shows the pile unpatched.
UnityEngine.Object.Destroy(plugin);
pile.SetVisualsActive(fill);
Console.WriteLine("Plug-in unloaded, it shows " + pile.ShownPercentage);
