/*
 * Resizes, aligns, evenly spaces and recolors a selection of graph nodes, edges and labels by
 * writing directly to their coordinates, sizes and view colors. Node x and y are centers, so each
 * edge is the center plus or minus half the size, using integer division, and y + height / 2 is
 * treated as the top edge. Each align and distribute method makes two passes over the selection:
 * the first finds the extreme edge or coordinate, and the second moves the nodes. The color
 * methods also store the new color in a caller-supplied dictionary of per-element color records
 * keyed by element ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ESRI.ArcGIS.JTX.TomSawyer;
using ExtFactoryEx = ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;

namespace ESRI.ArcGIS.JTXUI
{
    internal static class LayoutTools
    {
        #region Size
        /// <summary>
        /// Gives every selected node the same width and height; x and y are not touched, so each
        /// node keeps its center. An empty list changes nothing.
        /// </summary>
        internal static void ResizeSteps(TSDList pSelNodes, int width, int height)
        {
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                node.width = width;
                node.height = height;
            }
        }

        #endregion


        #region Align
        /// <summary>
        /// Moves each node horizontally so that its left edge meets the leftmost left edge in the
        /// selection. Example: A at x 100 with width 40 has its left edge at 80, and B at x 200
        /// with width 60 has its left edge at 170; left becomes 80, so B moves to x 80 + 30 = 110.
        /// </summary>
        internal static void AlignStepsLeft(TSDList pSelNodes)
        {
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            int left = int.MaxValue;
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                int nodeLeft = node.x - node.width / 2;
                left = Math.Min(left, nodeLeft);
            }
            // Rewinds the enumerator so the second pass visits the nodes again. With an empty
            // list, left stays int.MaxValue, but no node is touched.
            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                node.x = left + node.width / 2;
            }
        }

        /// <summary>
        /// Works like the left alignment in mirror image: the largest right edge, x + width / 2,
        /// wins, and each node is placed so its own right edge sits on it.
        /// </summary>
        internal static void AlignStepsRight(TSDList pSelNodes)
        {
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            int right = int.MinValue;
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                int nodeRight = node.x + node.width / 2;
                right = Math.Max(right, nodeRight);
            }
            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                node.x = right - node.width / 2;
            }
        }

        /// <summary>
        /// Lines up every node's top edge, y + height / 2, with the largest one. Example: A at y
        /// 100 with height 40 has its top at 120, and B at y 50 with height 20 has its top at 60; B
        /// moves to y 120 - 10 = 110.
        /// </summary>
        internal static void AlignStepsTop(TSDList pSelNodes)
        {
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            int top = int.MinValue;
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                int nodeTop = node.y + node.height / 2;
                top = Math.Max(top, nodeTop);
            }
            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                node.y = top - node.height / 2;
            }
        }

        /// <summary>
        /// Lines up every node's bottom edge, y - height / 2, with the smallest one, so nodes move
        /// toward smaller y.
        /// </summary>
        internal static void AlignStepsBottom(TSDList pSelNodes)
        {
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            int bottom = int.MaxValue;
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                int nodeBottom = node.y - node.height / 2;
                bottom = Math.Min(bottom, nodeBottom);
            }
            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                node.y = bottom + node.height / 2;
            }
        }

        /// <summary>
        /// Puts every node's center x on the midpoint between the outermost left and right edges.
        /// Example: A at x 100 with width 40 spans 80 to 120, and B at x 300 with width 100 spans
        /// 250 to 350; the middle is (80 + 350) / 2 = 215, so both nodes get x 215.
        /// </summary>
        internal static void AlignStepsCenterVertical(TSDList pSelNodes)
        {
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            int leftMost = int.MaxValue;
            int rightMost = int.MinValue;
            //Find leftMost and rightMost edges of outermost node.
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                int nodeLeft = node.x - node.width / 2;
                int nodeRight = node.x + node.width / 2;

                leftMost = Math.Min(leftMost, nodeLeft);
                rightMost = Math.Max(rightMost, nodeRight);
            }
            //Find middle line.
            int middle = (leftMost + rightMost) / 2;

            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                node.x = middle;
            }
        }

        /// <summary>
        /// Works like the vertical centering but on y: each center y goes to the midpoint between
        /// the lowest bottom edge and the highest top edge.
        /// </summary>
        internal static void AlignStepsCenterHorizontal(TSDList pSelNodes)
        {
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            int bottomMost = int.MaxValue;
            int topMost = int.MinValue;
            //Find topMost and bottomMost edges of outermost node.
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                int nodeBottom = node.y - node.height / 2;
                int nodeTop = node.y + node.height / 2;

                bottomMost = Math.Min(bottomMost, nodeBottom);
                topMost = Math.Max(topMost, nodeTop);
            }
            //Find middle line.
            int middle = (topMost + bottomMost) / 2;

            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                node.y = middle;
            }
        }

        #endregion

        #region Distribute
        /// <summary>
        /// Spaces the nodes evenly in y between the lowest and highest center, keeping their
        /// current order. It needs at least two nodes: with one, Count - 1 is zero and the integer
        /// division throws DivideByZeroException.
        /// </summary>
        internal static void DistributeStepsVertically(TSDList pSelNodes)
        {
            SortedList<double, TSNode> sortedNodes = new SortedList<double, TSNode>();

            int topMost = int.MinValue;
            int bottomMost = int.MaxValue;

            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                double nodeY = node.y;
                // Nodes with equal y get keys nudged up by 0.01 until each key is unique, because
                // SortedList rejects duplicate keys; a later-enumerated node sorts just after the
                // earlier one.
                while (sortedNodes.ContainsKey(nodeY))
                {
                    nodeY += 0.01;
                }
                sortedNodes.Add(nodeY, node);

                bottomMost = Math.Min(bottomMost, node.y);
                topMost = Math.Max(topMost, node.y);
            }
            // The step is truncated by integer division. Example: centers 0, 10 and 25 give a
            // displacement of 25 / 2 = 12, so the nodes land at 0, 12 and 25.
            int displacement = (topMost - bottomMost) / (sortedNodes.Count - 1);
            IEnumerator<KeyValuePair<double, TSNode>> e = sortedNodes.GetEnumerator();
            e.Reset();
            int n = 0;
            while (e.MoveNext())
            {
                e.Current.Value.y = bottomMost + displacement * n;
                n++;
                // Stops before the last node in sorted order, which already holds the largest
                // center and so stays put; this keeps the far end exact even when the step was
                // truncated.
                if (n == sortedNodes.Count - 1)
                    return;
            }
        }

        /// <summary>
        /// Works like the vertical distribution but on x, with the same two-node minimum and the
        /// same truncated step.
        /// </summary>
        internal static void DistributeStepsHorizontally(TSDList pSelNodes)
        {
            SortedList<double, TSNode> sortedNodes = new SortedList<double, TSNode>();

            int rightMost = int.MinValue;
            int leftMost = int.MaxValue;

            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            while (en.MoveNext())
            {
                TSNode node = (TSNode)en.Current;
                double nodeX = node.x;
                while (sortedNodes.ContainsKey(nodeX))
                {
                    nodeX += 0.01;
                }
                sortedNodes.Add(nodeX, node);

                leftMost = Math.Min(leftMost, node.x);
                rightMost = Math.Max(rightMost, node.x);
            }
            int displacement = (rightMost - leftMost) / (sortedNodes.Count - 1);
            IEnumerator<KeyValuePair<double, TSNode>> e = sortedNodes.GetEnumerator();
            e.Reset();
            int n = 0;
            while (e.MoveNext())
            {
                e.Current.Value.x = leftMost + displacement * n;
                n++;
                if (n == sortedNodes.Count - 1)
                    return;
            }


        }

        /// <summary>
        /// Sets each selected node's shape-view background color and records it as FillColor in
        /// that node's dictionary entry. A view that is not a TSEShapeView fails the cast, and a
        /// node ID missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        internal static void SetFillColorOfSelectedNodes(TSDList pSelNodes,
            int newColor, Dictionary<int, ElementColorInfo> elementColors)
        {
            TSNode node = null;
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            while (en.MoveNext())
            {
                node = (TSNode)en.Current;
                ExtFactoryEx.TSEShapeView nodeView = (ExtFactoryEx.TSEShapeView)node.view;
                nodeView.backgroundColor = newColor;
                ElementColorInfo elementColorInfo = elementColors[node.ID];
                elementColorInfo.FillColor = newColor;
            }

        }

        /// <summary>
        /// Applies one color to node borders and to edge lines and arrowheads, and records it as
        /// OutlineColor for each element ID. Only curved and property edge views get their view
        /// colors changed; an edge with any other view type still has its OutlineColor record
        /// updated.
        /// </summary>
        internal static void SetLineColorOfSelectedElements(TSDList pSelNodes, TSDList pSelEdges, int newColor,
            Dictionary<int, ElementColorInfo> elementColors)
        {
            TSNode node = null;
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();

            en.Reset();
            while (en.MoveNext())
            {
                node = (TSNode)en.Current;
                ExtFactoryEx.TSEShapeView nodeView = (ExtFactoryEx.TSEShapeView)node.view;
                nodeView.borderColor = newColor;
                ElementColorInfo elementColorInfo = elementColors[node.ID];
                elementColorInfo.OutlineColor = newColor;
            }

            TSEdge edge = null;

            en = pSelEdges.GetEnumerator();
            en.Reset();
            while (en.MoveNext())
            {
                edge = (TSEdge)en.Current;
                if (edge.view is ExtFactoryEx.TSECurvedEdgeView)
                {
                    ExtFactoryEx.TSECurvedEdgeView edgeView = (ExtFactoryEx.TSECurvedEdgeView)edge.view;
                    edgeView.color = newColor;
                    edgeView.arrowHeadColor = newColor;
                }
                else if (edge.view is ExtFactoryEx.TSEPropertyEdgeView)
                {
                    ExtFactoryEx.TSEPropertyEdgeView edgeView = (ExtFactoryEx.TSEPropertyEdgeView)edge.view;
                    edgeView.color = newColor;
                    edgeView.arrowHeadColor = newColor;
                }
                ElementColorInfo elementColorInfo = elementColors[edge.ID];
                elementColorInfo.OutlineColor = newColor;
            }

        }

        /// <summary>
        /// Applies one color to node name text and to label text, and records it as LabelColor.
        /// </summary>
        internal static void SetTextColorOfSelectedElements(TSDList pSelNodes, TSDList pSelLabels, int newColor,
            Dictionary<int, ElementColorInfo> elementColors)
        {
            TSNode node = null;
            System.Collections.IEnumerator en = pSelNodes.GetEnumerator();
            en.Reset();
            while (en.MoveNext())
            {
                node = (TSNode)en.Current;
                ExtFactoryEx.TSEShapeView nodeView = (ExtFactoryEx.TSEShapeView)node.view;
                nodeView.nameColor = newColor;
                ElementColorInfo elementColorInfo = elementColors[node.ID];
                elementColorInfo.LabelColor = newColor;
            }

            en = pSelLabels.GetEnumerator();
            en.Reset();
            while (en.MoveNext())
            {
                TSLabel label = (TSLabel)en.Current;
                if (label is TSEdgeLabel)
                {
                    TSEdgeLabel edgeLabel = (TSEdgeLabel)label;
                    edgeLabel.view.nameColor = newColor;
                    // An edge label's color record is keyed by its owning edge's ID, whereas a
                    // graph label uses its own ID; labels of any other type are skipped entirely.
                    ElementColorInfo elementColorInfo = elementColors[edgeLabel.ownerEdge.ID];
                    elementColorInfo.LabelColor = newColor;
                }
                else if (label is TSGraphLabel)
                {
                    TSGraphLabel graphLabel = (TSGraphLabel)label;
                    graphLabel.view.nameColor = newColor;
                    ElementColorInfo elementColorInfo = elementColors[label.ID];
                    elementColorInfo.LabelColor = newColor;
                }
            }
        }
        #endregion

    }
}
