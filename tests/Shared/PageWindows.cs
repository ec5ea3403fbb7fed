using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Module.Base.Model;
using Module.Base.ViewModel;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using Resource.Utilities;
using Utilities.FileFolderDialog;

namespace Tests.Shared
{
    /// <summary>
    /// The windows a page opens and the user answers: WPF's dialogs (a page's OpenDialogWindowNew,
    /// which opens them on the application's dispatcher, missing here) and Windows Forms' file chooser.
    /// Each opening is recorded with its parameters and answered as the test says; a waiting dialog
    /// runs its operation, as it does. Test projects compile this file by link.
    /// </summary>
    internal static class PageWindows
    {
        public static readonly List<KeyValuePair<DialogWindowName, DialogParameters>> Opened = new List<KeyValuePair<DialogWindowName, DialogParameters>>();

        /// <summary>
        /// The user's answer to a dialog; OK when unset.
        /// </summary>
        public static Func<DialogWindowName, DialogParameters, DialogWindowResult> Answer;

        /// <summary>
        /// The files the user chooses in the file chooser.
        /// </summary>
        public static List<string> ChosenFiles = new List<string>();

        private static bool _installed;

        /// <param name="texts">Whether the texts the windows show are their keys (else empty, as where
        /// no language pack is loaded: pages that make WPF elements of their texts need that).</param>
        public static void Install(bool texts = true)
        {
            if (_installed)
            {
                return;
            }
            _installed = true;
            var harmony = new Harmony("Tests.Shared");
            harmony.Patch(typeof(ViewModelBase).GetMethod(nameof(ViewModelBase.OpenDialogWindowNew), new[] { typeof(DialogWindowName), typeof(string), typeof(bool), typeof(bool) }),
                new HarmonyMethod(typeof(PageWindows), nameof(OpenPagesDialog)));
            harmony.Patch(typeof(ViewModelBase).GetMethod(nameof(ViewModelBase.OpenDialogWindowNew), new[] { typeof(DialogWindowName), typeof(DialogParameters), typeof(string), typeof(bool) }),
                new HarmonyMethod(typeof(PageWindows), nameof(OpenDialog)));
            if (texts)
            {
                harmony.Patch(typeof(ResourceManager).GetMethod(nameof(ResourceManager.GetResourceValue)), postfix: new HarmonyMethod(typeof(PageWindows), nameof(Text)));
            }
            harmony.Patch(typeof(ChooseDialogTool).GetMethod(nameof(ChooseDialogTool.OpenSelectFileDialog), new[] { typeof(string), typeof(bool) }),
                new HarmonyMethod(typeof(PageWindows), nameof(ChooseFiles)));
        }

        public static void Reset(Func<DialogWindowName, DialogParameters, DialogWindowResult> answer = null)
        {
            lock (Opened)
            {
                Opened.Clear();
            }
            Answer = answer;
            ChosenFiles = new List<string>();
        }

        /// <summary>
        /// The dialog opened with the parameters the page gathered, which it then drops.
        /// </summary>
        private static bool OpenPagesDialog(ViewModelBase __instance, DialogWindowName windowName, ref DialogWindowResult __result)
        {
            var gathered = AccessTools.Property(typeof(ViewModelBase), "DialogParameter");
            var parameters = (DialogParameters)gathered.GetValue(__instance);
            gathered.SetValue(__instance, null);
            return OpenDialog(windowName, parameters, ref __result);
        }

        private static bool OpenDialog(DialogWindowName windowName, DialogParameters parameters, ref DialogWindowResult __result)
        {
            var parameter = parameters ?? new DialogParameters();
            lock (Opened)
            {
                Opened.Add(new KeyValuePair<DialogWindowName, DialogParameters>(windowName, parameter));
            }
            if (parameter.ContainsKey(DialogWindowParameter.Operation.ToString()))
            {
                var operation = parameter.GetValue<Func<object, object, bool>>(DialogWindowParameter.Operation.ToString());
                parameter.TryGetValue(DialogWindowParameter.Operation_Par1.ToString(), out object par1);
                parameter.TryGetValue(DialogWindowParameter.Operation_Par2.ToString(), out object par2);
                try
                {
                    __result = new DialogWindowResult { Result = operation(par1, par2) };
                }
                catch (Exception)
                {
                    // The waiting dialog closes with false when its operation fails.
                    __result = new DialogWindowResult();
                }
                return false;
            }
            __result = Answer?.Invoke(windowName, parameter) ?? new DialogWindowResult { Result = true };
            return false;
        }

        /// <summary>
        /// A text the windows show, which the program's language pack holds under its key: the key
        /// stands for it here.
        /// </summary>
        private static void Text(string rescourceKey, ref string __result)
        {
            __result = __result ?? rescourceKey;
        }

        private static bool ChooseFiles(ref List<string> __result)
        {
            __result = new List<string>(ChosenFiles);
            return false;
        }
    }
}
