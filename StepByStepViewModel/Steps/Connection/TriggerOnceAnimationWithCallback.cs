/*
 * View-model for an image area that loops a waiting animation, plays a one-off transition to a
 * checkmark and then shows a still completed image. A small state machine of Waiting, Running and
 * Completed tracks progress. PlayCompleted starts the transition. Executing the OnCompleted
 * command while Running switches to the still image and calls the callback given to the
 * constructor. SetCompleted skips straight to the still image without calling back, and Reset
 * returns to the starting image.
 */
using Shared.AttachedProperties;
using Shared.Common;
using Shared.Commands;
using System.Windows.Input;

namespace StepByStepViewModel.Steps.Connection
{
    public class TriggerOnceAnimationWithCallback : PropertyNotifier
    {
        private bool _show;
        private string _animationSource;
        private AnimationRepeat repeats;
        private bool _isComplete;

        public string StartingSource { get; private set; }
        public string TransitionToCompleteAnimationSource { get;  }
        public string CompletedAnimationSource { get;  }

        enum State { Waiting, Running, Completed }

        public AnimationRepeat Repeats { get => repeats; set { repeats = value; OnPropertyChanged("Repeats"); } }
        public bool IsComplete { get => _isComplete; set { _isComplete = value; OnPropertyChanged("IsComplete"); } }
        private ICommand OnCompletedCallback { get; set; }
        public ICommand OnCompleted { get; }
        public bool StartRepeats { get; }
        private State MyState { get; set; }
        public bool ShowStaticCompletion { get; private set; }

        public void SetCompleted()
        {
            MyState = State.Completed;
            Repeats = AnimationRepeat.Once;
            AnimationSource = CompletedAnimationSource;
            Show = true;
            IsComplete = true;
        }

        public string AnimationSource { get => _animationSource;
            set
            {
                _animationSource = value;
                OnPropertyChanged("AnimationSource");
            }
        }
        public bool Show { get => _show;
            internal set {
                _show = value; 
                OnPropertyChanged("Show");
            } }

        /// <summary>
        /// Uses fixed image sources and plays each one once. StartRepeats stays false, so Reset
        /// does not switch to looping. found starts the animation already completed and shown.
        /// </summary>
        public TriggerOnceAnimationWithCallback(RelayCommand relayCommand, bool found)
        {
            MyState = found ? State.Completed : State.Waiting;
            OnCompleted = new RelayCommand(DoOnCompleted);
            StartingSource = "pack://application:,,,/Xry.UI;component/Resources/Images/phone_warn_190x348_01.png";
            TransitionToCompleteAnimationSource = "pack://application:,,,/Xry.UI;component/Resources/Images/checkmark_anim_300px_02.gif";
            CompletedAnimationSource = "pack://application:,,,/Xry.UI;component/Resources/Images/checkmark_anim_300px_still_02.png";
            Repeats = AnimationRepeat.Once;
            AnimationSource = found ? CompletedAnimationSource : StartingSource;
            OnCompletedCallback = relayCommand;
            IsComplete = found;
            Show = found;
        }

        /// <summary>
        /// While not complete, the starting animation loops; when complete, it starts on the still
        /// image played once. Show starts equal to complete.
        /// </summary>
        public TriggerOnceAnimationWithCallback(string startingSource, string transitionAnimation, string completedSource, RelayCommand relayCommand, bool complete)
        {
            StartRepeats = true;
            MyState = complete ? State.Completed : State.Waiting;
            OnCompleted = new RelayCommand(DoOnCompleted);
            StartingSource = startingSource;
            TransitionToCompleteAnimationSource = transitionAnimation;
            CompletedAnimationSource = completedSource;
            AnimationSource = complete ? CompletedAnimationSource : StartingSource;
            Repeats = complete ? AnimationRepeat.Once : AnimationRepeat.Repeat;
            OnCompletedCallback = relayCommand;
            IsComplete = complete;
            Show = complete;
        }

        /// <summary>
        /// In Waiting the call is ignored, and in Completed it only sets Show again. From Running,
        /// Show is cleared and then set again, so both changes are raised before the callback runs.
        /// </summary>
        private void DoOnCompleted(object obj)
        {
            if (MyState == State.Running)
            {
                Show = false;
                MyState = State.Completed;
                Repeats = AnimationRepeat.Once;
                AnimationSource = CompletedAnimationSource;
                Show = true;
                IsComplete = true;
                OnCompletedCallback.Execute(null);

            }
            else if (MyState == State.Completed)
            {
                Show = true;
            }
        }

        /// <summary>
        /// Returns to Waiting, and only switches to looping for instances built with StartRepeats.
        /// </summary>
        public void Reset()
        {
            MyState = State.Waiting;
            if (StartRepeats) { 
                Repeats = AnimationRepeat.Repeat;
            }
            AnimationSource = StartingSource;
            Show = true;
            IsComplete = false;
        }

        /// <summary>
        /// IsComplete becomes true as the transition starts, before OnCompleted delivers the
        /// callback.
        /// </summary>
        internal void PlayCompleted()
        {
            IsComplete = true;
            MyState = State.Running;
            Repeats = AnimationRepeat.Once;
            Show = true;
             AnimationSource = TransitionToCompleteAnimationSource;
        }
    }
}
