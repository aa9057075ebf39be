/*
 * Produces the list of steps that make up a flow.
 */
using System.Collections.Generic;

namespace StepByStepViewModel.Interfaces
{
    public interface IStepFactory
    {
        List<IStep> CreateSteps();
    }
}
