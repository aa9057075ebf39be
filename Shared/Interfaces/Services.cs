/*
 * Declares the service contracts the wizard steps talk to: page entry, logging, a navigation host
 * whose Next, Back and Abort commands a step can replace, the extraction choices collected before
 * extraction, and a simple observer for device changes.
 */
using System;
using System.Collections.Generic;
using Shared.Commands;

namespace Shared.Interfaces
{
    public interface IXryPage
    {
    }

    public interface IPageService
    {
        void OnPageEntered(IXryPage page);
    }

    public interface IInfoService
    {
    }

    public class InfoModel
    {
    }

    public interface ILoggerService
    {
        void LogMessage(string tag, string message);
    }

    public interface INavigationHost
    {
        /// <summary>
        /// The setters let a step route the host's buttons to its own commands; the mismatch tests
        /// expect NextCommand to be the step's ContinueCommand.
        /// </summary>
        NamedCommand NextCommand { get; set; }
        NamedCommand BackCommand { get; set; }
        NamedCommand AbortCommand { get; set; }
        bool ShowNext { get; }
    }

    public interface IExtractionInfoService
    {
        InfoModel CurrentDeviceProfile { get; }
        void ResetExtractionInfo();
        void SetAppsToDowngrade(List<string> appNames);
        void SetAppsToDecode(List<string> appNames);
        void SetBackupEncryption(bool useEncryption);
        void SetPythonScripts(List<string> legacyPaths, List<string> paths, Guid deviceGuid, List<string> legacyDescriptions, List<string> descriptions);
    }

    public interface ISimpleDeviceConnectionObserver
    {
        void OnConnectedDeviceChanged();
    }
}
