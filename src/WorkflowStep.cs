/*
 * Represents a workflow step by ID and type, together with its outgoing paths and an attached
 * object. It can also find a matching step in a list.
 */
using System.Collections.Generic;

namespace ESRI.ArcGIS.JTXUI
{
  internal class WorkflowStep
  {
    #region Fields (4)

    public int iStepID;
    public int iStepTypeID;
    public List<WorkflowPath> nextSteps;
    public object userObject;
    #endregion Fields





    #region Public Methods (2)

    /// <summary>
    /// Equality uses only iStepID. Steps with the same ID but different types, next steps or
    /// userObject therefore compare equal.
    /// </summary>
    public override bool Equals(object aStep)
    {
      bool ret = false;
      if (aStep is WorkflowStep)
      {
        WorkflowStep step = (WorkflowStep)aStep;
        if ((step != null) && (iStepID == step.iStepID))
        {
          ret = true;
        }
      }
      return ret;
    }



    /// <summary>
    /// A linear search that returns the first equal entry from the list, not stepToFind itself.
    /// Returns null for a null or empty list, or when no entry matches.
    /// </summary>
    public static WorkflowStep FindStep(List<WorkflowStep> inList, WorkflowStep stepToFind)
    {
      WorkflowStep ret = null;
      if ((inList == null) || (inList.Count == 0))
      {
        return ret;
      }
      foreach (WorkflowStep step in inList)
      {
        if (step.Equals(stepToFind))
        {
          ret = step;
          return ret;
        }
      }
      return ret;
    }
    #endregion Public Methods


  }
}
