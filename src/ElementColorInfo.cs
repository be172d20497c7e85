namespace ESRI.ArcGIS.JTXUI
{
    /// <summary>
    /// Storage for element color properties
    /// </summary>
    internal class ElementColorInfo
    {
        /// <summary>
        /// Colours are kept as plain ints. The parameterless constructor leaves all three at 0
        /// until they are assigned.
        /// </summary>
        internal int FillColor;
        internal int OutlineColor;
        internal int LabelColor;
        
        public ElementColorInfo()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iFillColor">The fill color value</param>
        /// <param name="iOutlineColor">The outline color value</param>
        /// <param name="iLabelColor">The label color value</param>
        public ElementColorInfo(int iFillColor, int iOutlineColor, int iLabelColor)
        {
            FillColor = iFillColor;
            OutlineColor = iOutlineColor;
            LabelColor = iLabelColor;
        }
    }
}
