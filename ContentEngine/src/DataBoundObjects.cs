/*
 * Keeps one bound object per data item in step with a list that changes over time, by calling the
 * supplied add, update and remove callbacks. Update diffs the last list it saw against the new one
 * with ListExtensions.Diff. It removes bound objects for dropped items, creates them for new
 * items, then updates the remaining items with their new index. The mapping dictionary links each
 * data item to its bound object. Get looks an object up either by data item or by its position in
 * the last list given to Update.
 */
using System.Collections.Generic;
using PELVENIX.Utility;

public class DataBoundObjects<DataType, BoundType> where DataType: class where BoundType: class
{
    List<DataType> currentList = null;
    Dictionary<DataType, BoundType> mapping = null;

    System.Func<DataType, int, BoundType> Add;
    System.Action<DataType, BoundType, int> UpdateItem;
    System.Action<DataType, BoundType> Remove;

    public DataBoundObjects(System.Func<DataType, int, BoundType> add,
        System.Action<DataType, BoundType, int> update,
        System.Action<DataType, BoundType> remove)
    {
        this.Add = add;
        this.UpdateItem = update;
        this.Remove = remove;

        currentList = new List<DataType>();
        mapping = new Dictionary<DataType, BoundType>();
    }

    public BoundType Get(DataType obj)
    {
        // Items that were never bound, or were rejected by Add, give null rather than throwing.
        return mapping.ContainsKey(obj) ? mapping[obj] : null;
    }

    public BoundType Get(int index)
    {
        if (index >= 0 && index < currentList.Count)
        {
            return Get(currentList[index]);
        }
        return null;
    }

    public int Count
    {
        get
        {
            return currentList.Count;
        }
    }

    public void Clear()
    {
        // Passing an empty list sends every current item through Remove, so Clear reuses Update's
        // teardown.
        Update(new List<DataType>());
    }

    public void Update(List<DataType> newList)
    {
        var diff = PELVENIX.Utility.ListExtensions.Diff(currentList, newList);

        for (var i = 0; i < diff.inFirstListOnly.Count; i++)
        {
            var item = diff.inFirstListOnly[i];
            Remove(item, mapping[item]);
            mapping.Remove(item);
        }
        for (var i = 0; i < diff.inSecondListOnly.Count; i++)
        {
            var item = diff.inSecondListOnly[i];
            // The index is the item's position in newList at this moment, which is after any
            // earlier rejected items were removed from that list.
            var addedItem = Add(item, newList.IndexOf(item));
            if(addedItem  != null)
                mapping[item] = addedItem;
            else
            {
                // A null from Add drops the item from newList, which is the caller's own list, so
                // the item never enters currentList or mapping.
                newList.Remove(item);
            }
        }
        for (var i = 0; i < diff.inBoth.Count; i++)
        {
            var item = diff.inBoth[i].Item;
            UpdateItem(item, mapping[item], newList.IndexOf(item));
        }

        // This stores a copy, so later edits to the caller's list do not change what the next diff
        // compares against.
        currentList = new List<DataType>(newList);
    }
}
