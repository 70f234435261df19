/*
 * Presents a data view manager to Windows Forms data binding as a bindable, typed list, and
 * forwards almost every member to the manager's own interface implementation. There are two
 * exceptions. First, ListChanged subscribers are kept here and run only when RaiseListChanged is
 * called. Second, item properties are computed in this class: top-level table properties are
 * cached and wrapped when a table is a DataTableBinding, and a path of list accessors is resolved
 * through DataSetBinding to a nested table. RaiseListChanged also clears the cached properties, so
 * the next request rebuilds them.
 */
using System;
using System.Collections;
using System.Data;
using System.ComponentModel;

namespace Devart.Common
{
  internal class DataViewManagerBindingList : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, System.ComponentModel.IBindingList, System.ComponentModel.ITypedList
  {
    /// <summary>
    /// The wrapped manager, which every forwarding member casts to the interface it needs.
    /// </summary>
    internal DataViewManager dataViewManager;

	// Events
    private System.ComponentModel.ListChangedEventHandler _onListChanged = null;

    /// <summary>
    /// Cached top-level item properties; null means they must be rebuilt on the next
    /// GetItemProperties call with no accessors.
    /// </summary>
    private System.ComponentModel.PropertyDescriptorCollection _propertyDescriptorCollection = null;

    #region Initialization

    public DataViewManagerBindingList(DataViewManager dataViewManager) {
		this.dataViewManager = dataViewManager;
	}

    #endregion

    #region ICollection, IEnumerable

    IEnumerator IEnumerable.GetEnumerator() {
		return ((IEnumerable)dataViewManager).GetEnumerator();
	}

    void ICollection.CopyTo(Array ary, int index) {
      ((ICollection)dataViewManager).CopyTo(ary, index);
    }

    int ICollection.Count {
      get { return ((ICollection)dataViewManager).Count; }
    }

    bool ICollection.IsSynchronized {
      get { return ((ICollection)dataViewManager).IsSynchronized; }
    }

    object ICollection.SyncRoot {
      get { return ((ICollection)dataViewManager).SyncRoot; }
    }
    #endregion

    #region IList

    int IList.Add(object value) {
      return ((IList)dataViewManager).Add(value);
    }

    void IList.Clear() {
      ((IList)dataViewManager).Clear();
    }

    bool IList.Contains(object value) {
      return ((IList)dataViewManager).Contains(value);
    }

    int IList.IndexOf(object value) {
      return ((IList)dataViewManager).IndexOf(value);
    }

    void IList.Insert(int index, object value) {
      ((IList)dataViewManager).Insert(index, value);
    }

    void IList.Remove(object value) {
      ((IList)dataViewManager).Remove(value);
    }

    void IList.RemoveAt(int index) {
      ((IList)dataViewManager).RemoveAt(index);
    }

    bool IList.IsFixedSize {
      get { return ((IList)dataViewManager).IsFixedSize; }
    }

    bool IList.IsReadOnly {
      get { return ((IList)dataViewManager).IsReadOnly; }
    }

    object IList.this[int index] {
      get { return ((IList)dataViewManager)[index]; }
      set { ((IList)dataViewManager)[index] = value; }
    }

    #endregion

    #region IBindingList

    bool IBindingList.AllowEdit {
      get { return ((IBindingList)dataViewManager).AllowEdit; }
    }

    bool IBindingList.AllowNew {
      get { return ((IBindingList)dataViewManager).AllowNew;  }
    }

    bool IBindingList.AllowRemove {
      get { return ((IBindingList)dataViewManager).AllowRemove; }
    }

    bool IBindingList.IsSorted {
      get { return ((IBindingList)dataViewManager).IsSorted; }
    }

    ListSortDirection IBindingList.SortDirection {
      get { return ((IBindingList)dataViewManager).SortDirection; }
    }

    PropertyDescriptor IBindingList.SortProperty {
      get { return ((IBindingList)dataViewManager).SortProperty; }
    }

    bool IBindingList.SupportsChangeNotification {
      get { return ((IBindingList)dataViewManager).SupportsChangeNotification; }
    }

    bool IBindingList.SupportsSearching {
      get { return ((IBindingList)dataViewManager).SupportsSearching; }
    }

    bool IBindingList.SupportsSorting {
      get { return ((IBindingList)dataViewManager).SupportsSorting; }
    }

    void IBindingList.AddIndex(PropertyDescriptor property) {
      ((IBindingList)dataViewManager).AddIndex(property);
    }

    object IBindingList.AddNew() {
      return ((IBindingList)dataViewManager).AddNew();
    }

    void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) {
      ((IBindingList)dataViewManager).ApplySort(property, direction);
    }

    int IBindingList.Find(PropertyDescriptor property, object key) {
      return ((IBindingList)dataViewManager).Find(property, key);
    }

    void IBindingList.RemoveIndex(PropertyDescriptor property) {
      ((IBindingList)dataViewManager).RemoveIndex(property);
    }
    
    void IBindingList.RemoveSort() {
      ((IBindingList)dataViewManager).RemoveSort();
    }

    // Events

    event ListChangedEventHandler IBindingList.ListChanged {
      add {
        _onListChanged += value;
      }
      remove {
        _onListChanged -= value;
      }
    }

    /// <summary>
    /// Clears the property cache before notifying, so listeners that re-query properties see the
    /// current table layout. Exceptions thrown by subscribers do not reach the caller.
    /// </summary>
    internal void RaiseListChanged(object sender, ListChangedEventArgs e) {
      _propertyDescriptorCollection = null;
      if (_onListChanged == null)
        return;
      try {
        _onListChanged(sender, e);
      }
      catch {
      }
    }
    #endregion

    #region ITypedList

    /// <summary>
    /// With no accessors, returns the cached top-level properties. Otherwise it maps the accessor
    /// path onto a DataTableBinding and lets that table describe the rest of the path.
    /// </summary>
    PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors) {
      if (listAccessors == null || listAccessors.Length == 0) {
        if (_propertyDescriptorCollection == null) {
          PropertyDescriptorCollection collection = ((ITypedList)dataViewManager).GetItemProperties(listAccessors);
          _propertyDescriptorCollection = new PropertyDescriptorCollection(null);
          // Pairs descriptor i with table i, so this relies on the manager listing table
          // properties in the same order as DataSet.Tables.
          for (int i = 0; i < collection.Count; i++) {       
            if (!(dataViewManager.DataSet.Tables[i] is DataTableBinding)) {
              _propertyDescriptorCollection.Add(collection[i]);
            }
            else {
              PropertyDescriptor newProperty = new PropertyDescriptorExtension(collection[i], (DataTableBinding)dataViewManager.DataSet.Tables[i]);
              _propertyDescriptorCollection.Add(newProperty);
            }
          }
        }
        return _propertyDescriptorCollection;
      }

      PropertyDescriptorCollection columns = ((ITypedList)dataViewManager).GetItemProperties(listAccessors);
      int offset;
      // Casts the data set to DataSetBinding. The out offset is the index of the last accessor
      // consumed in reaching the table.
      DataTableBinding table = ((DataSetBinding)dataViewManager.DataSet).GetDataTable(null, listAccessors, 0, out offset);
      if (table != null) {
        PropertyDescriptor[] modAccessors;
        // Example: with 3 accessors and offset 0, accessors 1 and 2 are passed on as a 2-element
        // array. With offset 2, null is passed and the table returns its own columns.
        if (offset < listAccessors.Length - 1) {
          modAccessors = new PropertyDescriptor[listAccessors.Length - 1 - offset];
          for (int i = offset + 1; i < listAccessors.Length; i++)
            modAccessors[i - offset - 1] = listAccessors[i];
        }
        else
          modAccessors = null;
        return table.GetItemProperties(modAccessors);
      }
      // No table matched the path, so the manager's own answer for these accessors is used.
      return columns;
    }

    string ITypedList.GetListName(PropertyDescriptor[] listAccessors) {
      return ((ITypedList)dataViewManager).GetListName(listAccessors);
    }

    #endregion
  }
}
