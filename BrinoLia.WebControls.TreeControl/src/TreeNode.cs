/*
 * Models one tree node that owns a Panel, a list of child nodes and an optional NodeItem, and
 * renders itself recursively into that panel. Each node gets a sequential ID from its TreeControl
 * at construction, and its expanded state comes from the control's saved map or from
 * AutoExpandLevel. Expand and Collapse run as image-button click handlers: they change the node,
 * renumber all IDs, clear the control's children and re-render from the root.
 */
using System.Collections;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace BrinoLia.WebControls.TreeControl
{
	public delegate bool TraverseCallback(TreeNode i_node);
	public interface ITreeControlModel
	{	
		void BuildModel (TreeNode i_root);
		void AddChildNodes(TreeNode i_child);
	}

	public class TreeNode
	{
		#region data members

		private Panel	m_myPanel;
		private ArrayList		m_NodeList = null;
		private TreeNode		m_Parent = null;
		private NodeItem		m_Item = null;
		private TreeControl		m_TreeControl = null;
		private int				m_NodeID = 0;
		private bool			m_HasChildren = false;
		/// <summary>
		/// -1 means no known state, 0 collapsed, 1 expanded; Expanded reads only 1 as true.
		/// </summary>
		private int				m_NodeState = -1;
		
		/// <summary>
		/// Static, so one callback is shared by every node and must be set before Traverse runs.
		/// </summary>
		public static TraverseCallback m_traverseCallback;

		#endregion
	
		#region ctors
		public TreeNode(TreeNode i_parent)
		{
			if (i_parent != null)
				MyTreeControl = i_parent.MyTreeControl;
			
			// This is set before NodeLevel is read below, since the level is counted along
			// m_Parent links.
			m_Parent = i_parent;

			// A node built without a parent has no control here, so it keeps ID 0 and state -1.
			if (MyTreeControl != null)
			{
				m_NodeID = MyTreeControl.GenerateNodeID();
				m_NodeState = MyTreeControl.GetNodeState(m_NodeID);

				// Auto-expansion applies only when no state was saved: with AutoExpandLevel 2, a
				// level-1 node is expanded and a level-2 node is not. On postback AutoExpandLevel
				// yields 0.
				if ((m_NodeState == -1) && (NodeLevel < MyTreeControl.AutoExpandLevel) )
					m_NodeState = 1;
			}

			m_myPanel = new Panel();

			int offset = 0;
			int vertSpacing =0;
			if (MyTreeControl != null)
			{
				offset = MyTreeControl.BranchOffset;
				vertSpacing = MyTreeControl.VertSpacing;
			}

			m_myPanel.Style.Add("margin-left", offset.ToString() + "px");
			m_myPanel.Style.Add("margin-top", vertSpacing.ToString() + "px");
			m_myPanel.Wrap = false;
		}
		#endregion

		#region public methods 
		public void AddChild(TreeNode i_child)
		{
			if (m_NodeList == null)
				m_NodeList = new ArrayList();

			m_NodeList.Add(i_child);
		}
		public void DeleteAllChildren()
		{
			if (m_NodeList != null)
				m_NodeList.Clear();
		}
		public void Render(ControlCollection i_context)
		{
			i_context.Add(m_myPanel);
			RenderNodeInternal();
		}
		#endregion

		#region virtual methods
		
		protected void RenderNodeInternal()
		{
			InitPanel();
		
			// adding collapse/expand buttons (not for the root node)
			if ((m_Parent != null) && (m_Item != null))
			{
				RenderCollapseExpand(m_myPanel.Controls);
				m_Item.Render(m_myPanel.Controls);
			}

			// render all child nodes...
			if ((m_NodeList != null) && (Expanded))
				foreach (TreeNode node in m_NodeList)
					node.Render(m_myPanel.Controls);
		}

		// collapse/expand buttons rendering...
		protected void RenderCollapseExpand(ControlCollection i_context)
		{
			ImageButton btn;
			if (HasChildNodes())
			{
				btn = new ImageButton();
				// Built from the node ID, so that a button re-created with the same ID on the next
				// request receives its postback click.
				btn.ID = "cenode_" + m_NodeID.ToString();

				if (Expanded)
				{
					btn.ImageUrl = MyTreeControl.CollapseIcon;
					btn.Click += new ImageClickEventHandler(this.Collapse);
					btn.ToolTip = "Click to Collapse";
				}
				else
				{
					btn.ImageUrl = MyTreeControl.ExpandIcon;
					btn.Click += new ImageClickEventHandler(this.Expand);
					btn.ToolTip = "Click to Expand";
				}

				btn.CommandArgument = m_NodeID.ToString();
				i_context.Add(btn);
			}
			else
			{
				System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
				img.ImageUrl = MyTreeControl.EmptyIcon;
				i_context.Add(img);
			}
		}
		protected virtual bool HasChildNodes()
		{
			// m_HasChildren lets a node whose children are not loaded yet still show an expand
			// button.
			return (m_HasChildren || ((m_NodeList != null) && (m_NodeList.Count != 0)));
		}
		#endregion

		#region public properties
		
		public bool HasChildren
		{
			get { return m_HasChildren; }
			set { m_HasChildren = value; }
		}
		#endregion

		#region click event handlers
		public void Expand(object sender, ImageClickEventArgs e)
		{
			Expanded = true;
			// The model is asked for this node's children only after the node is marked expanded;
			// IDs are then renumbered and the whole tree is re-rendered.
			MyTreeControl.TreeModel.AddChildNodes(this);
			MyTreeControl.NormalizeChildIds();

			// just replacing the root node rather than repainting only the changed part
			MyTreeControl.Controls.Clear(); 
			RootNode.Render(MyTreeControl.Controls); 
		}
		public void Collapse(object sender, ImageClickEventArgs e)
		{
			Expanded = false;
			// Dropping the child list means a later Expand must get the children from the model
			// again.
			m_NodeList = null;
			MyTreeControl.NormalizeChildIds();
			
			// just replacing the root node rather than repainting only the changed part
			MyTreeControl.Controls.Clear(); 
			RootNode.Render(MyTreeControl.Controls); 
		}
		#endregion

		#region helpers

		protected void InitPanel()
		{
			// Clearing first keeps a re-render from adding a second copy of the panel's content.
			m_myPanel.Controls.Clear();
			
			HttpBrowserCapabilities b = HttpContext.Current.Request.Browser;
			if (b.Platform == "WinCE")
			{
				// On WinCE each level adds two non-breaking spaces, so a level-3 node gets six.
				for (int i=0; i != NodeLevel*2; i++)
				{
					Literal l = new Literal();
					l.Text = "&nbsp;";
					m_myPanel.Controls.Add(l);
				}
			}
		}

		/// <summary>
		/// Calls m_traverseCallback on every descendant of i_root in depth-first pre-order, but not
		/// on i_root itself.
		/// </summary>
		public static bool Traverse(TreeNode i_root)
		{
			if (i_root.m_NodeList == null)
				return false;

			foreach (TreeNode node in i_root.m_NodeList)
			{
				m_traverseCallback(node);
				Traverse(node);
			}

			return false;
		}

		#endregion

		#region public properties
		public bool Expanded
		{
			get { return m_NodeState==1; }
			set 
			{
				if (value)
					m_NodeState =1;
				else
					m_NodeState = 0;
			}
		}
		#endregion
	
		#region protected properties

		protected int NodeLevel
		{
			get
			{
				int l=0;
				TreeNode node = this;
				while(node.m_Parent != null)
				{
					node = node.m_Parent;
					l++;
				}
				return l;
			}
		}

		public TreeNode RootNode
		{
			get
			{
				TreeNode node = this;
				while(node.m_Parent != null)
					node = node.m_Parent;

				return node;
			}
		}
				
		public TreeControl MyTreeControl
		{
			get { return m_TreeControl;}
			set { m_TreeControl = value;}
		}
		
		public NodeItem nodeItem
		{
			get { return m_Item;}
			set 
			{
				m_Item = value;
				m_Item.Owner = this;
			}
		}
		
		public TreeNode ParentNode
		{
			get { return m_Parent;}

		}

		public int NodeID
		{
			get { return m_NodeID; }
		}

		public int NodeCount
		{
			// Counts all descendants but not the node itself: a root with two children, one of
			// which has three, gives 2 + 3 = 5.
			get 
			{ 
				if (m_NodeList == null)
					return 0; 

				int count = m_NodeList.Count;
				foreach ( TreeNode i_child in  m_NodeList )
					count += i_child.NodeCount;
					
				return count;
			}
		}
		#endregion
	
		public void NormalizeChildIds()
		{
			m_NodeID = MyTreeControl.GenerateNodeID();
			if (m_NodeList != null)
				foreach(TreeNode node in m_NodeList)
					node.NormalizeChildIds();
		}
	
		public void GetControlState(Hashtable i_ctrlState)
		{
			// Collapsed nodes are left out, so their IDs read as -1 on the next load;
			// Hashtable.Add throws if an ID repeats.
			if (Expanded)
				i_ctrlState.Add(m_NodeID, 1);

			if (m_NodeList != null)
				foreach(TreeNode node in m_NodeList)
					node.GetControlState(i_ctrlState);
		}

	}

}
