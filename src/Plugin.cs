/*
 * Keeps a storage pile's visual fill level in step with the pile's real inventory, for a component
 * from a soft dependency. Awake finds that component's inventory field and visuals method, plus
 * the inventory's slot-usage method, by reflection, then puts a Harmony prefix on the visuals
 * method. The prefix rewrites the incoming fill and starts a coroutine that calls the visuals
 * method again one frame later with a fresh reading. A static flag set around that second call
 * keeps the prefix from starting yet another coroutine.
 */
using System;
using System.Collections;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;

namespace RennoFen
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency("com.maxsch.valheim.DynamicStoragePiles", BepInDependency.DependencyFlags.SoftDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string PluginGuid = "welvera.renlevan.dynamicstoragepilespatch";
        public const string PluginName = "RenlevanEssentials Dynamic Storage Piles Patch";
        public const string PluginVersion = "2.1.2";

        private Harmony harmony;
        /// <summary>
        /// These handles are static because the static prefix and coroutine read them; if any
        /// needed handle is null, those methods return without acting.
        /// </summary>
        private static Type visualStackType;
        private static FieldInfo visualStackInventoryField;
        private static MethodInfo visualStackSetVisualsMethod;
        private static MethodInfo slotsUsedPercentageMethod;
        // True while a refresh sets the visuals, so that call starts no further refresh.
        private static bool refreshing;

        private void Awake()
        {
            // Without the dependency, the plugin stays loaded but patches nothing, and harmony
            // stays null.
            if (!Chainloader.PluginInfos.ContainsKey("com.maxsch.valheim.DynamicStoragePiles"))
            {
                Logger.LogWarning("Dynamic Storage Piles is not installed. Patch will remain inactive.");
                return;
            }

            visualStackType = AccessTools.TypeByName("DynamicStoragePiles.VisualStack");
            if (visualStackType == null)
            {
                Logger.LogWarning("Could not find DynamicStoragePiles.VisualStack.");
                return;
            }

            visualStackInventoryField = AccessTools.Field(visualStackType, "inventory");
            visualStackSetVisualsMethod = AccessTools.Method(visualStackType, "SetVisualsActive");
            slotsUsedPercentageMethod = AccessTools.Method(typeof(Inventory), "SlotsUsedPercentage");

            harmony = new Harmony(PluginGuid);

            // A missing visuals method skips patching but still logs the loaded message; a missing
            // field or slot-usage method still patches, but the prefix then returns at once.
            if (visualStackSetVisualsMethod != null)
            {
                harmony.Patch(
                    visualStackSetVisualsMethod,
                    prefix: new HarmonyMethod(typeof(Plugin), nameof(CorrectTransientEmptyVisual)));
            }

            Logger.LogInfo(PluginName + " v" + PluginVersion + " loaded.");
        }

        // Correct the visual fill percentage from the pile's actual inventory.
        // The visuals can also be cleared right after a change; restore them next frame.
        private static void CorrectTransientEmptyVisual(object __instance, ref float fillPercentage)
        {
            // Harmony fills __instance and fillPercentage by parameter name, so fillPercentage
            // must match the target's parameter name; returning void means the original method
            // always runs, with the possibly changed value.
            if (__instance == null || visualStackInventoryField == null || slotsUsedPercentageMethod == null)
            {
                return;
            }

            try
            {
                Inventory inventory = visualStackInventoryField.GetValue(__instance) as Inventory;
                if (inventory == null)
                {
                    return;
                }

                float actualFill = Convert.ToSingle(slotsUsedPercentageMethod.Invoke(inventory, null));
                // Overwrite only when the inventory reports some fill, or when the caller already
                // asked for empty. Incoming 0 with actual 5 becomes 5, while incoming 40
                // with actual 0 keeps 40.
                if (actualFill > 0f || fillPercentage <= 0f)
                {
                    fillPercentage = actualFill;
                }

                // Only a MonoBehaviour can host the coroutine; while refreshing is set, this call
                // comes from the coroutine itself and must not schedule another.
                MonoBehaviour host = __instance as MonoBehaviour;
                if (host != null && !refreshing)
                {
                    host.StartCoroutine(RefreshVisualsNextFrame(__instance));
                }
            }
            catch
            {
            }
        }

        private static IEnumerator RefreshVisualsNextFrame(object instance)
        {
            // Waits one frame; this sits outside the try because C# forbids yield return inside a
            // try block that has a catch.
            yield return null;

            try
            {
                if (instance == null ||
                    visualStackInventoryField == null ||
                    visualStackSetVisualsMethod == null ||
                    slotsUsedPercentageMethod == null)
                {
                    yield break;
                }

                Inventory inventory = visualStackInventoryField.GetValue(instance) as Inventory;
                if (inventory == null)
                {
                    yield break;
                }

                float actualFill = Convert.ToSingle(slotsUsedPercentageMethod.Invoke(inventory, null));
                // The single argument is the float fill percentage, matching the patched method's
                // fillPercentage parameter.
                refreshing = true;
                visualStackSetVisualsMethod.Invoke(instance, new object[] { actualFill });
            }
            catch
            {
            }

            // Cleared after the try, so an exception from the invoked method still resets the
            // flag.
            refreshing = false;
        }

        private void OnDestroy()
        {
            // Null when Awake returned early; otherwise removes only the patches made under this
            // plugin's GUID.
            harmony?.UnpatchSelf();
        }
    }
}
