/*
 * Default step implementation: never completed, with empty enter, exit and resume hooks. Both
 * constructors create a child list. Turning visibility off also hides the children.
 */
using Soltatec.Translation;
using Shared.Common;
using Shared.Commands;
using StepByStepViewModel.Interfaces;
using System.Collections.Generic;
using StepByStepViewModel.Steps;
using Shared.Interfaces;

namespace StepByStepViewModel.Models
{
    public class Step : PropertyNotifier, IStep
    {
        private bool _isStepVisible;

        public string Title { get; set; } = LocalizedStrings.PreExtractionSetup;

        public Step()
        {
            Children = new List<IStep>();
        }

        public Step(string name, List<IStep> children)
        {
            Name = name;
            // A null children argument becomes an empty list, so the IsStepVisible setter can
            // iterate without a null check.
            Children = children ?? new List<IStep>();
        }
        public void OnResumed()
        {
        }

        public virtual bool IsCompleted()
        {
            return false;
        }

        public virtual void OnEntered()
        {
        }

        public virtual void OnExitted()
        {
        }

        public string Name { get; set; }

        public bool IsStepVisible
        {
            get { return _isStepVisible; }
            set
            {
                _isStepVisible = value;
                OnPropertyChanged(nameof(IsStepVisible));

                // Only hiding cascades; showing a parent leaves its children as they were. A child
                // that is itself a Step passes the hiding on to its own children.
                if (!value)
                {
                    Children.ForEach(x => x.IsStepVisible = value);
                }
            }
        }

        public List<IStep> Children { get; set; }

        public bool IsUserEditable { get; set; }

        public IList<NamedCommand> PageHeaderCommands { get; set; }
    }
}
