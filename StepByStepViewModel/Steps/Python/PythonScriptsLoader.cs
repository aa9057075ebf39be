/*
 * Builds the selectable script entries. The constructor reads the saved orders for the selected
 * device from two registry sections and tells the order step whether each one exists. GetItems
 * then scans two script folders under the user's documents folder and keeps only files that have a
 * description line. An entry is marked selected, with its saved position, when its description
 * matches a saved one. The flags must be set before GetItems, because entries created as selected
 * register with the order step at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StepByStepViewModel.Interfaces;
using System.Linq;
using Microsoft.Win32;
using Xry8;

namespace StepByStepViewModel.Steps.Python
{
    public class PythonScriptsLoader : ISelectableItemLoader<PythonScriptModel>
    {
        /// <summary>
        /// Matched case-insensitively against the text left of the first '=' in a script line.
        /// </summary>
        string descriptionTag = "__description__";

        private List<PythonScriptModel> _pythonScripts;
        private string _pythonScriptsSavedRegistry = @"HKEY_CURRENT_USER\Software\MelteRa\XRY\MKU\XRY Device Extractor\";

        private string legacyPythonScriptKey = "Python Scripts";
        private string pythonScriptKey = "Xry Python Scripts";
        private PythonScriptOrderStep _pythonScriptOrderStep;

        private List<string> _savedPythonScripts;
        private List<string> _savedLegacyPythonScripts;
        private Guid _selectedGuid;

        public PythonScriptsLoader(PythonScriptOrderStep pythonScriptOrderStep, Guid selectedGuid)
        {
            _pythonScripts = new List<PythonScriptModel>();
            _pythonScriptOrderStep = pythonScriptOrderStep;
            _selectedGuid = selectedGuid;

          

            _savedPythonScripts = new List<string>();
            _savedLegacyPythonScripts = new List<string>();

            ReadSavedPythonScripts(legacyPythonScriptKey, ref _savedLegacyPythonScripts);
            ReadSavedPythonScripts(pythonScriptKey, ref _savedPythonScripts);
            _pythonScriptOrderStep.SavedLegacyPythonScriptOrderExist = _savedLegacyPythonScripts.Count > 0;
            _pythonScriptOrderStep.SavedPythonScriptOrderExist = _savedPythonScripts.Count > 0;
        }

        private void ReadSavedPythonScripts(string section, ref List<string> savedScripts)
        {
            // The single-argument Combine returns the concatenated string unchanged, so the
            // section name is appended directly after the trailing backslash.
            var savedPythonScriptsPath = Path.Combine(_pythonScriptsSavedRegistry + section);
            for (int index = 0; index < 1024; index++)
            {
                // Value names are the device Guid in braced form plus ".0", ".1" and so on.
                // Reading stops at the first value that is missing or empty, when the key itself
                // is missing, or after 1024 entries.
                var key = _selectedGuid.ToString("B") + "." + index.ToString();
                var value = (string)Registry.GetValue(savedPythonScriptsPath, key, "");

                if (string.IsNullOrEmpty(value))
                    break;

                savedScripts.Add(value);
            }
        }

        public List<PythonScriptModel> GetItems()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string pathLegacy = Path.Combine(path, "Python Scripts");
            string pathXry = Path.Combine(path, "XRY Python Scripts");

            if (Directory.Exists(pathLegacy))
            {
                foreach (var file in Directory.GetFiles(pathLegacy, "*.py"))
                {
                    string pythonFileDescription = ReadPythonDescriptionField(file);

                    if (!string.IsNullOrEmpty(pythonFileDescription))
                    {
                        // Matching is by trimmed description text, not by file name. The index
                        // found becomes the saved position, and any index of 0 or more marks the
                        // entry selected; when saved descriptions repeat, the first match wins.
                        int legacyIndex = _savedLegacyPythonScripts.FindIndex((s) => s.Trim().Equals(pythonFileDescription.Trim()));
                        bool legacySavedSelected = (legacyIndex > -1);

                        _pythonScripts.Add(new PythonScriptModel(Path.GetFileName(file), pythonFileDescription, file, true, legacyIndex, legacySavedSelected, _pythonScriptOrderStep));
                    }
                }
            }

            if (Directory.Exists(pathXry))
            {
                foreach (var file in Directory.GetFiles(pathXry, "*.py"))
                {
                    string pythonFileDescription = ReadPythonDescriptionField(file);

                    if (!string.IsNullOrEmpty(pythonFileDescription))
                    {
                        int index = _savedPythonScripts.FindIndex((s) => s.Trim().Equals(pythonFileDescription.Trim()));
                        bool savedSelected = (index > -1);

                        _pythonScripts.Add(new PythonScriptModel(Path.GetFileName(file), pythonFileDescription, file, false, index, savedSelected, _pythonScriptOrderStep));
                    }
                }
            }

            // Legacy and other scripts are returned mixed and sorted by file name only; the order
            // step groups them later.
            return _pythonScripts.OrderBy(x => x.Name).ToList();
        }

        private string ReadPythonDescriptionField(string fileName)
        {
            StreamReader reader = null;
            string descriptionField = "";
            try
            {
                // If opening or reading fails, the empty description is returned and GetItems
                // skips the file; the reader is closed in finally either way.
                reader = new StreamReader(fileName);
                string line = "";
                // Reads line by line and stops at the first line whose key matches the tag.
                while (line != null)
                {
                    line = reader.ReadLine();
                    if (line != null)
                    {
                        string[] parts = line.Split(new[] { '=' }, 2);
                        if (parts.Length > 1)
                        {
                            if (parts[0].Trim().Equals(descriptionTag, StringComparison.OrdinalIgnoreCase))
                            {
                                // Only double quotes are removed, not spaces: __description__ =
                                // "My tool" yields " My tool", and the saved-order lookup trims
                                // both sides.
                                descriptionField = parts[1].Replace("\"", string.Empty);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                reader?.Close();
            }

            return descriptionField;
        }
    }
}
