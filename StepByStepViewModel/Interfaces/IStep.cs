/*
 * Describes a page in a step-by-step flow: its name, visibility, editability and child steps, a
 * completion check, and enter and exit hooks.
 */
using System.Collections.Generic;
using Shared.Interfaces;
using StepByStepViewModel.Steps.Connection;

namespace StepByStepViewModel.Interfaces
{
    public interface IStep : IXryPage
    {
        string Name { get; set; }
        bool IsStepVisible { get; set; }
        bool IsUserEditable { get; set; }
        List<IStep> Children { get; set; }

        bool IsCompleted();
        void OnEntered();
        void OnExitted();
    }
}
