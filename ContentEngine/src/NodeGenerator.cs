/*
 * Spawns one prefab instance per GameObject tagged "hotspot" and hooks each instance to follow its
 * target through the inherited camera and canvas. It also forwards scan state changes to every
 * spawned node. IdentifyAllTargets must run before CreateANodeForEachTarget, because creation
 * works only from the collected list.
 */
using System.Collections.Generic;
using UnityEngine;

public class NodeGenerator : AnimationBase2
{
    public GameObject prefab;
    List<Transform> targets = new List<Transform>();

    /// <summary>
    /// Pairs a hotspot with the spawned instance's components; only snsp is read from the target
    /// rather than from the instance.
    /// </summary>
    public class Node
    {
        public Transform target;
        public ExampleNodeAnimation ena;
        public SimpleNormalizedScreenPosition snsp;
        public SimpleFollowObjectIn3DSpace sfoi3ds;

        public Node(
            Transform target,
            ExampleNodeAnimation ena,
            SimpleNormalizedScreenPosition snsp,
            SimpleFollowObjectIn3DSpace sfoi3ds
            )
        {
            this.target = target;
            this.ena = ena;
            this.snsp = snsp;
            this.sfoi3ds = sfoi3ds;
        }
    }

    public List<Node> nodes = new List<Node>();

    public override ARChromeUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            if (_currentScanState == value)
                return;
            _currentScanState = value;

            // State reaches only nodes already in the list; nodes created afterwards keep their
            // own state until the next change.
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].ena.currentScanState = value;
            }
        }
    }

    public void IdentifyAllTargets()
    {
        // Clearing first makes a rescan replace the targets instead of appending duplicates.
        targets.Clear();
        var all = GameObject.FindGameObjectsWithTag("hotspot");
        for (int i = 0; i < all.Length; i++)
        {
            targets.Add(all[i].transform);
        }
    }

    public void CreateANodeForEachTarget()
    {
        // The nodes list is never cleared, so calling this twice spawns a second node per target.
        for (int i = 0; i < targets.Count; i++)
        {
            CreateNode(targets[i]);
        }
    }

    public void CreateNode(Transform target)
    {
        GameObject newNodeGO = Instantiate(prefab);
        ExampleNodeAnimation newEna = newNodeGO.GetComponent<ExampleNodeAnimation>();
        SimpleNormalizedScreenPosition snsp = target.GetComponent<SimpleNormalizedScreenPosition>();
        SimpleFollowObjectIn3DSpace sfoi3ds = newNodeGO.GetComponent<SimpleFollowObjectIn3DSpace>();
        nodes.Add(new Node(target, newEna, snsp, sfoi3ds));
        newNodeGO.transform.SetParent(this.transform);
        newNodeGO.transform.localScale = Vector3.one;
        newNodeGO.transform.localPosition = Vector3.zero;
        sfoi3ds.cam = cam;
        sfoi3ds.canvas = canvas;
        sfoi3ds.canvasScaler = canvasScaler;
        sfoi3ds.target = target;
    }

    public override void Init()
    {
    }

    public override void Clean()
    {
    }
}
