/*
 * Contract for finding the active DEMs of a media: Resolve, Reset and Cancel drive the work, and
 * the properties expose the result, the resolved and cancelled state, and the score calculator.
 */
using System;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary
{
    /// <summary>
    /// Determines Active DEMs for a media
    /// </summary>
    public interface IActiveDemResolver
    {
        void Resolve();
        void Reset();
        void Cancel();
        IScoreCalculator ScoreCalculator { get; }
        ContainerCopy ContainerCopy { get; }
        ActiveDEMInfo ActiveDEMInfo { get; }
        bool IsResolved { get; }
        bool UserCancelled { get; }
        event EventHandler<ScanFileEventArgs> ScanFile;
        bool AutoSelectDefaultLabel { get; set; }
    }
}
