/*
 * A generic tree node holds a fixed value, an ordered child list and a parent link. Children can
 * be created only through AddChild, which sets their parent, and are exposed read-only. Both
 * Traverse overloads walk depth-first in pre-order: the node itself first, then each child subtree
 * in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class TreeNode<T>
{
    readonly T _value;

    readonly List<TreeNode<T>> _children = new List<TreeNode<T>>();

    public TreeNode(T value)
    {
        this._value = value;
    }

    public TreeNode<T> this[int i]
    {
        get { return _children[i]; }
    }

    public TreeNode<T> Parent { get; private set; }

    public T Value { get { return _value; } }

    public ReadOnlyCollection<TreeNode<T>> Children
    {
        get { return _children.AsReadOnly(); }
    }

    public TreeNode<T> AddChild(T value)
    {
        var node = new TreeNode<T>(value) { Parent = this };
        _children.Add(node);
        return node;
    }

    /// <summary>
    /// Only removes the node from this list by reference. The removed node's Parent still points
    /// here.
    /// </summary>
    public bool RemoveChild(TreeNode<T> node)
    {
        return _children.Remove(node);
    }

    public void Traverse(Action<T> action)
    {
        action(Value);
        foreach (var child in _children)
            child.Traverse(action);
    }

    public void Traverse(Action<TreeNode<T>> action)
    {
        action(this);
        foreach (var child in _children)
            child.Traverse(action);
    }
}
