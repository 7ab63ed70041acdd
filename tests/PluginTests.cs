/*
 * Runs the plug-in against the stubs, one scenario per test. Load clears the Dynamic Storage Piles
 * registration and registers it again only on request, captures console output, then creates the
 * plug-in and a pile of 10 slots holding the given item count. Dispose destroys the plug-in after
 * each test. Frames are advanced only by calling MonoBehaviour.EndFrame.
 */
using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using DynamicStoragePiles;
using HarmonyLib;
using RennoFen;
using UnityEngine;
using Xunit;

// One class, so that the tests, sharing static state, run one at a time.
public sealed class PluginTests : IDisposable
{
    private const string DynamicStoragePilesGuid = "com.maxsch.valheim.DynamicStoragePiles";
    /// <summary>
    /// Load sends the console here, so tests can search what the plug-in logged.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private Plugin plugin;

    private VisualStack Load(bool withDynamicStoragePiles, int items)
    {
        Console.SetOut(log);
        // PluginInfos is static, so an earlier test's registration is cleared first.
        Chainloader.PluginInfos.Remove(DynamicStoragePilesGuid);
        if (withDynamicStoragePiles)
        {
            Chainloader.PluginInfos[DynamicStoragePilesGuid] = new PluginInfo();
        }

        // Must follow the registration, because AddComponent calls Awake at once.
        plugin = new GameObject().AddComponent<Plugin>();
        VisualStack pile = new GameObject().AddComponent<VisualStack>();
        // With 10 slots, each item is 10 percent: 3 items give 30.
        pile.inventory = new Inventory(10);
        for (int i = 0; i < items; i++)
        {
            pile.inventory.AddItem();
        }

        return pile;
    }

    public void Dispose()
    {
        // Destroy calls OnDestroy, so one test's patch does not reach the next.
        UnityEngine.Object.Destroy(plugin);
    }

    [Fact]
    public void LoadPatchesSetVisualsActiveAndLogsItsVersion()
    {
        Load(true, 0);
        // GetPatchInfo lists the owners of the method's patches, and the plug-in's GUID must be
        // one of them.
        Patches patches = Harmony.GetPatchInfo(AccessTools.Method(typeof(VisualStack), "SetVisualsActive"));
        Assert.Contains(Plugin.PluginGuid, patches.Owners);
        Assert.Contains("v2.1.2 loaded", log.ToString());
    }

    [Fact]
    public void WithoutDynamicStoragePilesItWarnsAndLeavesTheFillAlone()
    {
        VisualStack pile = Load(false, 3);
        // Without Dynamic Storage Piles, an incoming 0 stays 0 although 3 of 10 slots are used.
        pile.SetVisualsActive(0f);
        Assert.Equal(0f, pile.ShownPercentage);
        Assert.Contains("not installed", log.ToString());
    }

    [Theory]
    [InlineData(3, 0f, 30f)] // incoming 0 while the inventory holds items: the actual fill
    [InlineData(0, 40f, 40f)] // incoming above 0 while the inventory is empty: kept
    [InlineData(null, 0f, 0f)] // a pile with no inventory: unchanged
    public void SetVisualsActiveFillIsCorrectedFromTheInventory(int? items, float incoming, float shown)
    {
        VisualStack pile = Load(true, items ?? 0);
        // Only the null row clears the inventory, after Load filled it with 0 items.
        if (items == null)
        {
            pile.inventory = null;
        }

        pile.SetVisualsActive(incoming);
        Assert.Equal(shown, pile.ShownPercentage);
    }

    [Fact]
    public void NextFrameTheVisualsAreSetFromTheInventoryAsItIsThen()
    {
        VisualStack pile = Load(true, 3);
        // The corrected call schedules a refresh. The item added before EndFrame makes 4 of 10, so
        // 40 is shown.
        pile.SetVisualsActive(0f);
        pile.inventory.AddItem();
        MonoBehaviour.EndFrame();
        Assert.Equal(40f, pile.ShownPercentage);
        pile.inventory.AddItem();
        // A fifth item still shows 40, so the refresh did not schedule itself again.
        MonoBehaviour.EndFrame(); // the refresh starts no other
        Assert.Equal(40f, pile.ShownPercentage);
    }

    [Fact]
    public void UnloadRemovesThePatch()
    {
        VisualStack pile = Load(true, 3);
        // Once unloaded, an incoming 0 with 3 items stays 0. Dispose destroys the plug-in again
        // afterwards.
        UnityEngine.Object.Destroy(plugin);
        pile.SetVisualsActive(0f);
        Assert.Equal(0f, pile.ShownPercentage);
    }
}
