using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.JTXUI
{
    /// <summary>
    /// This class is for copy and paste only
    /// It is not to be used as part of the data model
    /// </summary>
    [Serializable()]
    class GraphCopy
    {
        /// <summary>
        /// Holds the steps copied as one group; it is empty until steps are added.
        /// </summary>
        public List<StepCopy> steps = new List<StepCopy>();
    }

    /// <summary>
    /// This class is for copy and paste only
    /// It is not to be used as part of the data model
    /// </summary>
    [Serializable()]
    class StepCopy
    {
        /// <summary>
        /// Only the step type, caption, size and position are kept; any other step settings are not
        /// copied.
        /// </summary>
        public int stepTypeID;
        public String caption;
        public int width;
        public int height;
        public int x;
        public int y;
    }

    /// <summary>
    /// This class is for copy and paste only
    /// It is not to be used as part of the data model
    /// </summary>
    [Serializable()]
    class PathCopy
    {
        /// <summary>
        /// Carries the same fields as a step copy, so a path is stored as a type, caption, size and
        /// position.
        /// </summary>
        public int stepTypeID;
        public String caption;
        public int width;
        public int height;
        public int x;
        public int y;
    }
}
