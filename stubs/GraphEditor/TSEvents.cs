// Stands in for the graph editor control's event argument classes and delegates.
using ESRI.ArcGIS.JTX.TomSawyer;

namespace ESRI.ArcGIS.JTX.AxTomSawyer
{
	/// <summary>What every editor event carries: the object it concerns and whether a handler refused or handled it.</summary>
	public class _DTSGraphEditorEvents_Event
	{
		public TSGraphObject graphObject;
		public bool handled;
	}

	public class _DTSGraphEditorEvents_rightMouseDownOnObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_rightMouseDownOnObjectEventHandler(object sender, _DTSGraphEditorEvents_rightMouseDownOnObjectEvent e);
	public class _DTSGraphEditorEvents_rightMouseUpOnObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_rightMouseUpOnObjectEventHandler(object sender, _DTSGraphEditorEvents_rightMouseUpOnObjectEvent e);
	public class _DTSGraphEditorEvents_leftMouseUpOnObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_leftMouseUpOnObjectEventHandler(object sender, _DTSGraphEditorEvents_leftMouseUpOnObjectEvent e);
	public class _DTSGraphEditorEvents_postAddObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_postAddObjectEventHandler(object sender, _DTSGraphEditorEvents_postAddObjectEvent e);
	public class _DTSGraphEditorEvents_preDeleteObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_preDeleteObjectEventHandler(object sender, _DTSGraphEditorEvents_preDeleteObjectEvent e);
	public class _DTSGraphEditorEvents_postDeleteObjectsEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_postDeleteObjectsEventHandler(object sender, _DTSGraphEditorEvents_postDeleteObjectsEvent e);
	public class _DTSGraphEditorEvents_doubleClickOnObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_doubleClickOnObjectEventHandler(object sender, _DTSGraphEditorEvents_doubleClickOnObjectEvent e);
	public class _DTSGraphEditorEvents_preMoveObjectsEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_preMoveObjectsEventHandler(object sender, _DTSGraphEditorEvents_preMoveObjectsEvent e);
	public class _DTSGraphEditorEvents_postMoveObjectsEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_postMoveObjectsEventHandler(object sender, _DTSGraphEditorEvents_postMoveObjectsEvent e);
	public class _DTSGraphEditorEvents_preResizeObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_preResizeObjectEventHandler(object sender, _DTSGraphEditorEvents_preResizeObjectEvent e);
	public class _DTSGraphEditorEvents_postResizeObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_postResizeObjectEventHandler(object sender, _DTSGraphEditorEvents_postResizeObjectEvent e);
	public class _DTSGraphEditorEvents_preReconnectEdgeEvent : _DTSGraphEditorEvents_Event
	{
		public TSEdge edge;
		public TSNode newNode;
		public bool reconnectingTarget;
	}
	public delegate void _DTSGraphEditorEvents_preReconnectEdgeEventHandler(object sender, _DTSGraphEditorEvents_preReconnectEdgeEvent e);
	public class _DTSGraphEditorEvents_postReconnectEdgeEvent : _DTSGraphEditorEvents_Event
	{
		public TSEdge edge;
		public TSNode newNode;
		public bool reconnectingTarget;
	}
	public delegate void _DTSGraphEditorEvents_postReconnectEdgeEventHandler(object sender, _DTSGraphEditorEvents_postReconnectEdgeEvent e);
	public class _DTSGraphEditorEvents_mouseMoveOnObjectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_mouseMoveOnObjectEventHandler(object sender, _DTSGraphEditorEvents_mouseMoveOnObjectEvent e);
	public class _DTSGraphEditorEvents_postSelectEvent : _DTSGraphEditorEvents_Event { }
	public delegate void _DTSGraphEditorEvents_postSelectEventHandler(object sender, _DTSGraphEditorEvents_postSelectEvent e);
}
