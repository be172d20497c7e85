/*
 * Holds one connection between two workflow steps: source and target step numbers, an assignment,
 * a status ID, an optional name and an array of integer values. It also keeps a Default flag,
 * which the constructor sets to true.
 */
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
  internal class Path
  {
    public int SourceStep;
    public int TargetStep;
    public ESRI.ArcGIS.JTX.jtxAssignmentType AssignedType;
    public string AssignedTo="";
    public long StatusID;
    
    private bool m_bDefault;
    private int[] m_lRetVals;
    private string m_strName;

    public Path()
    {
      m_bDefault = true;
    }

    public bool Default
    {
      set { m_bDefault = value; }
      get { return m_bDefault; }
    }
    
    public int[] GetValues()
    {
      return m_lRetVals;
    }
    
    public void SetValues(int[] lVals)
    {
      m_lRetVals = lVals;
    }
    
    public void SetPathName(string strName)
    {
      m_strName = strName;
    }

    public string GetPathName()
    {
      return m_strName;
    }

    public string LabelValue(string sSource)
    {
      // Returns the stored name when it is not empty. An empty name yields an empty string whether
      // or not Default is set.
      if (m_strName != "")
      {
        return (m_strName);
      }
      else if (m_bDefault == true)
      {
        return "";
      }

      return m_strName;
    }
  }
}
