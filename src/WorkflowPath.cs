/*
 * Represents a link between two workflow steps by their IDs and carries an arbitrary attached
 * object. It can also find a matching link in a list.
 */
using System.Collections.Generic;

namespace ESRI.ArcGIS.JTXUI
{
  internal class WorkflowPath
  {
    public int fromStepID;
    public int toStepID;
    public object userObject;

    /// <summary>
    /// Two paths are equal when both the from and to IDs match. userObject is ignored.
    /// </summary>
    public override bool Equals(object aPath)
    {
      bool ret = false;
      if (aPath is WorkflowPath)
      {
        WorkflowPath path = (WorkflowPath)aPath;
        if ((path != null) && ((fromStepID == path.fromStepID) && (toStepID == path.toStepID)))
        {
          ret = true;
        }
      }
      return ret;
    }



    /// <summary>
    /// Returns the first list entry equal to pathToFind, so the list's own instance and its
    /// userObject come back. Returns null for a null or empty list, or when nothing matches.
    /// </summary>
    public static WorkflowPath FindPath(List<WorkflowPath> inList, WorkflowPath pathToFind)
    {
      WorkflowPath ret = null;
      if ((inList == null) || (inList.Count == 0))
      {
        return ret;
      }
      foreach (WorkflowPath path in inList)
      {
        if (path.Equals(pathToFind))
        {
          ret = path;
          return ret;
        }
      }
      return ret;
    }
    public WorkflowPath()
    {
    }
  }
}
