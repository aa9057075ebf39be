/*
 * Tests for choosing and ordering Python scripts. Each test writes real script files into two
 * folders under the home folder, the legacy "Python Scripts" folder and the newer one. Some tests
 * also store saved descriptions in the registry under the current profile guid. Load then builds a
 * PythonScriptOrderStep, and a PythonScriptSelectStep fed by a PythonScriptsLoader, with both
 * sharing that order step. The tests check which scripts are listed, which start selected, how
 * they are ordered, when the order step is visible, and what reaches the extraction service.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Steps.Python;
using Xunit;

namespace Xry.UI.Tests
{
    // Under Mono, Documents and the registry live under HOME, which test.runsettings points at a temporary folder.
    public class PythonScriptTests
    {
        /// <summary>
        /// Base key for saved selections; Save appends a section name to it.
        /// </summary>
        const string SavedScripts = @"HKEY_CURRENT_USER\Software\MelteRa\XRY\MKU\XRY Device Extractor\";
        readonly string _home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Each test instance gets a new guid, so saved values left from earlier runs don't match.
        /// ASavedOrderComesBackAsItWasSaved reassigns it for each round.
        /// </summary>
        Guid _profile = Guid.NewGuid();

        public PythonScriptTests()
        {
            // Refuses to run unless home lies under the temporary folder, because the loop below
            // deletes folders inside home.
            Assert.StartsWith(Path.GetTempPath(), _home);
            foreach (var folder in new[] { "Python Scripts", "XRY Python Scripts" })
            {
                var path = Path.Combine(_home, folder);
                if (Directory.Exists(path))
                {
                    // A recursive delete clears scripts left by a previous test before the folder
                    // is recreated empty.
                    Directory.Delete(path, true);
                }
                Directory.CreateDirectory(path);
            }
        }

        string Script(string folder, string name, string description)
        {
            var path = Path.Combine(_home, folder, name);
            // A null description writes no description line. For example, plain.py holds only the
            // coding line and the print.
            var descriptionLine = description == null ? "" : "__description__ = \"" + description + "\"\n";
            File.WriteAllText(path, "# -*- coding: utf-8 -*-\n" + descriptionLine + "print('run')\n");
            return path;
        }

        void Save(string section, params string[] descriptions)
        {
            for (var i = 0; i < descriptions.Length; i++)
            {
                // The value name is the guid in braces ("B" format) followed by "." and the index,
                // so the index records the saved position. The value is the script's description.
                Registry.SetValue(SavedScripts + section, _profile.ToString("B") + "." + i, descriptions[i]);
            }
        }

        (PythonScriptSelectStep select, PythonScriptOrderStep order) Load(IStepMediator mediator)
        {
            var order = new PythonScriptOrderStep(_profile, mediator);
            // The order step is built first because both the loader and the select step take it.
            // The select step is made visible so the wizard treats it as a page.
            var select = new PythonScriptSelectStep(mediator, new PythonScriptsLoader(order, _profile), order) { IsStepVisible = true };
            return (select, order);
        }

        /// <summary>
        /// Script names in the order step's current display order.
        /// </summary>
        static string[] Ordered(PythonScriptOrderStep order) => order.Model.ScriptCollection.Select(x => x.Name).ToArray();

        [Fact]
        public void SavedScriptsStartSelectedInTheirOrderAndAreHandedOver()
        {
            var old = Script("Python Scripts", "old.py", "Old");
            var alpha = Script("XRY Python Scripts", "a.py", "Alpha");
            var beta = Script("XRY Python Scripts", "b.py", "Beta");
            var gamma = Script("XRY Python Scripts", "c.py", "Gamma");
            Script("XRY Python Scripts", "plain.py", null);
            // Written without the coding header, yet it is still listed by name below.
            File.WriteAllText(Path.Combine(_home, "XRY Python Scripts", "first.py"), "__description__ = \"First\"\n");
            Save("Python Scripts", "Old");
            // The section name differs in case from the folder name. Gamma is saved before Alpha,
            // which fixes their handed-over order.
            Save("Xry Python Scripts", "Gamma", "Alpha");
            var wizard = new Wizard();
            var (select, order) = Load(wizard.Root);
            wizard.Start(select);
            // Items are sorted by name, with the newer folder's scripts first and the legacy
            // script last. plain.py is missing because it has no description.
            Assert.Equal(new[] { "a.py", "b.py", "c.py", "first.py", "old.py" }, select.Items.Select(x => x.Name));

            // Index 1 is b.py, the only script selected here by hand.
            select.Items[1].SelectedCommand.Execute(null);
            // The order step is visible now, so Next moves onto it rather than completing.
            wizard.Next();
            Assert.Same(order, wizard.Root.CurrentStep);
            wizard.Next();

            var scripts = wizard.Extraction.PythonScripts;
            Assert.Equal(new[] { old }, scripts[0]);
            // Saved scripts keep their saved order, Gamma then Alpha, and the hand-selected b.py
            // follows them. first.py was listed but never selected, so it is absent.
            Assert.Equal(new[] { gamma, alpha, beta }, scripts[1]);
            // Descriptions are trimmed before comparing, so whitespace around the read text does
            // not matter.
            Assert.Equal(new[] { "Old" }, scripts[2].Select(x => x.Trim()));
            Assert.Equal(new[] { "Gamma", "Alpha", "Beta" }, scripts[3].Select(x => x.Trim()));
            Assert.Equal(_profile, wizard.Extraction.PythonDevice);
        }

        [Fact]
        public void ADescriptionKeepsItsEqualsSignsAndAnUnreadableScriptIsSkipped()
        {
            // The description contains an equals sign, and it must come back whole as "Size = 2".
            Script("XRY Python Scripts", "eq.py", "Size = 2");
            var locked = Script("XRY Python Scripts", "locked.py", "Locked");
            Save("Xry Python Scripts", "Size = 2");
            // FileShare.None holds locked.py exclusively, so the loader cannot read it while the
            // using block is open.
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                var (select, _) = Load(new Wizard().Root);
                var script = Assert.Single(select.Items);
                Assert.Equal("Size = 2", script.Description.Trim());
                // Selected at load because its description matches the saved value.
                Assert.True(script.Selected);
            }
        }

        [Fact]
        public void ASavedOrderComesBackAsItWasSaved()
        {
            Script("XRY Python Scripts", "a.py", "A");
            Script("XRY Python Scripts", "b.py", "B");
            Script("XRY Python Scripts", "c.py", "C");

            // Every rotation, so that whichever file the folder lists last has been saved last once.
            foreach (var saved in new[] { new[] { "A", "B", "C" }, new[] { "B", "C", "A" }, new[] { "C", "A", "B" } })
            {
                // A fresh profile makes only this round's saved values apply.
                _profile = Guid.NewGuid();
                Save("Xry Python Scripts", saved);
                var (_, order) = Load(new Wizard().Root);
                // The expected names come from the saved descriptions, for example "B" gives
                // "b.py".
                Assert.Equal(saved.Select(x => x.ToLowerInvariant() + ".py"), Ordered(order));
            }
        }

        [Fact]
        public void MovingAScriptSwapsItWithItsNeighbour()
        {
            Script("XRY Python Scripts", "a.py", "A");
            Script("XRY Python Scripts", "b.py", "B");
            Script("XRY Python Scripts", "c.py", "C");
            var (select, order) = Load(new Wizard().Root);
            // Selecting all scripts puts all three into the order step.
            select.Multi.SelectAll = true;
            Assert.Equal(new[] { "a.py", "b.py", "c.py" }, Ordered(order));
            var a = order.Model.ScriptCollection[0];
            var c = order.Model.ScriptCollection[2];
            // The first item cannot move up and the last cannot move down.
            Assert.False(a.UpButtonEnabled);
            Assert.False(c.DownButtonEnabled);

            // Moving c.py up swaps it with b.py.
            c.UpInListCommand.Execute(null);
            Assert.Equal(new[] { "a.py", "c.py", "b.py" }, Ordered(order));
            // Order numbers follow position 1 to 3 after the swap.
            Assert.Equal(new uint[] { 1, 2, 3 }, order.Model.ScriptCollection.Select(x => x.ScriptOrderNumber));
            Assert.True(c.DownButtonEnabled);
            // c.py is no longer last, so its down button turns on, while b.py, now last, has its
            // down button off.
            Assert.False(order.Model.ScriptCollection[2].DownButtonEnabled);

            // a.py is already at the top, and the final order shows that moving it up changes
            // nothing. Moving c.py down then restores a, b, c.
            a.UpInListCommand.Execute(null);
            c.DownInListCommand.Execute(null);
            Assert.Equal(new[] { "a.py", "b.py", "c.py" }, Ordered(order));
        }

        [Fact]
        public void TheOrderStepShowsOnlyWhenThereIsSomethingToOrder()
        {
            Script("Python Scripts", "old.py", "Old");
            Script("XRY Python Scripts", "new.py", "New");
            var (select, order) = Load(new Wizard().Root);
            var legacy = select.Items.Single(x => x.IsLegacy);

            // One new script on its own leaves nothing to order, so the step stays hidden.
            select.Items.Single(x => !x.IsLegacy).Selected = true;
            Assert.False(order.IsStepVisible);

            legacy.Selected = true;
            // A legacy script plus a new one makes the step visible, with the legacy script listed
            // first.
            Assert.True(order.IsStepVisible);
            Assert.Equal(new[] { "old.py", "new.py" }, Ordered(order));
            Assert.True(legacy.SeparatorLineEnabled);

            legacy.Selected = false;
            // Deselecting the legacy script hides the step again.
            Assert.False(order.IsStepVisible);
        }
    }
}
