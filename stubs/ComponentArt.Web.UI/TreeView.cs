// Stand-in for ComponentArt.Web.UI, the tree control that no registry serves here.
// Only what the CalmeTix pages use: the nodes are drawn as a nested list whose entries post back,
// NodeSelected is raised with the clicked node, and the nodes are kept in view state across postbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    public class TreeViewNode
    {
        private readonly List<TreeViewNode> nodes = new List<TreeViewNode>();

        public string Text { get; set; }
        public string Value { get; set; }
        public bool Expanded { get; set; }

        public List<TreeViewNode> Nodes
        {
            get { return nodes; }
        }
    }

    public class TreeViewNodeEventArgs : EventArgs
    {
        public TreeViewNodeEventArgs(TreeViewNode node)
        {
            Node = node;
        }

        public TreeViewNode Node { get; private set; }
    }

    public class TreeView : WebControl, IPostBackEventHandler
    {
        public delegate void NodeSelectedEventHandler(object sender, TreeViewNodeEventArgs e);

        private readonly List<TreeViewNode> nodes = new List<TreeViewNode>();

        public event NodeSelectedEventHandler NodeSelected;

        public TreeView() : base(HtmlTextWriterTag.Div)
        {
        }

        public List<TreeViewNode> Nodes
        {
            get { return nodes; }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            // The argument is the node's path of indexes, such as "0_2_1".
            List<TreeViewNode> level = nodes;
            TreeViewNode node = null;
            foreach (string index in eventArgument.Split('_'))
            {
                node = level[int.Parse(index)];
                level = node.Nodes;
            }
            if (NodeSelected != null)
            {
                NodeSelected(this, new TreeViewNodeEventArgs(node));
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, nodes, "");
        }

        private void RenderNodes(HtmlTextWriter writer, List<TreeViewNode> level, string path)
        {
            writer.Write("<ul>");
            for (int i = 0; i < level.Count; i++)
            {
                TreeViewNode node = level[i];
                string nodePath = path + i;
                string text = HttpUtility.HtmlEncode(node.Text);
                if (Enabled)
                {
                    text = "<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, nodePath, true)) + "\">" + text + "</a>";
                }
                writer.Write("<li>");
                if (node.Nodes.Count == 0)
                {
                    writer.Write(text);
                }
                else
                {
                    writer.Write((node.Expanded ? "<details open>" : "<details>") + "<summary>" + text + "</summary>");
                    RenderNodes(writer, node.Nodes, nodePath + "_");
                    writer.Write("</details>");
                }
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), SaveNodes(nodes));
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            LoadNodes(nodes, (ArrayList)state.Second);
        }

        private static ArrayList SaveNodes(List<TreeViewNode> level)
        {
            ArrayList list = new ArrayList();
            foreach (TreeViewNode node in level)
            {
                list.Add(new Triplet(new Pair(node.Text, node.Value), node.Expanded, SaveNodes(node.Nodes)));
            }
            return list;
        }

        private static void LoadNodes(List<TreeViewNode> level, ArrayList list)
        {
            foreach (Triplet item in list)
            {
                Pair names = (Pair)item.First;
                TreeViewNode node = new TreeViewNode();
                node.Text = (string)names.First;
                node.Value = (string)names.Second;
                node.Expanded = (bool)item.Second;
                LoadNodes(node.Nodes, (ArrayList)item.Third);
                level.Add(node);
            }
        }
    }
}
