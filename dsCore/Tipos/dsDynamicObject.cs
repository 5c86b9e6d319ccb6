/*
 * A string-keyed property bag that data binding, dynamic code and IDictionary callers can all use
 * as an object with properties. Every path uses one private dictionary. The string indexer,
 * dynamic members and the LeerValor methods take thisLock, and writes through the indexer raise
 * PropertyChanged, marshalled through the optional ISynchronizeInvoke. The IDictionary members and
 * Diccionario reach the dictionary without the lock or events. DynamicBindingList builds grid
 * columns from the JSON values its rows hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace dsCore.Tipos
{
    public class dsDynamicObject : DynamicObject, ICustomTypeDescriptor, INotifyPropertyChanged, IDictionary
    {
        private ISynchronizeInvoke synchronizeInvoke;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICollection Keys => ((IDictionary)dictionary).Keys;

        public ICollection Values => ((IDictionary)dictionary).Values;

        public bool IsReadOnly => ((IDictionary)dictionary).IsReadOnly;

        public bool IsFixedSize => ((IDictionary)dictionary).IsFixedSize;

        public int Count => ((ICollection)dictionary).Count;

        public object SyncRoot => ((ICollection)dictionary).SyncRoot;

        public bool IsSynchronized => ((ICollection)dictionary).IsSynchronized;

        /// <summary>
        /// IDictionary indexer: a missing key reads as null, a non-string key throws on set, and
        /// setting raises no PropertyChanged.
        /// </summary>
        public object this[object key]
        {
            get { return ((IDictionary)dictionary)[key]; }
            set { ((IDictionary)dictionary)[key] = value; }
        }

        /// <summary>
        /// Kept outside the dictionary, so no indexer or property descriptor reaches it.
        /// </summary>
        public int? ValorCampoClave { get; set; }

        private readonly object thisLock = new object();
        private Dictionary<string, object> dictionary = new Dictionary<string, object>();

        public dsDynamicObject(ISynchronizeInvoke value = null)
        {
            this.synchronizeInvoke = value;
        }

        /// <summary>
        /// Missing names read as null, so a missing key looks the same as a stored null.
        /// </summary>
        public object this[string name]
        {
            get
            {
                lock (thisLock)
                {
                    if (dictionary.ContainsKey(name))
                    {
                        return dictionary[name];
                    }
                    return null;
                }
            }
            set
            {
                object anterior = null;

                lock (thisLock)
                {
                    if (dictionary.ContainsKey(name))
                    {
                        anterior = dictionary[name];
                    }

                    dictionary[name] = value;
                }

                // This is a reference comparison on object: two boxes of the same number differ,
                // so storing 5 over 5 still notifies. The event is raised after leaving the lock,
                // so a handler marshalled to another thread can read this object.
                if (anterior != value)
                {
                    OnPropertyChanged(name);
                }
            }
        }


        private void OnPropertyChanged(string name)
        {
            var propChanged = this.PropertyChanged;

            if (propChanged != null)
            {
                if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
                {
                    // Invoke is synchronous, so the setter returns only after the handlers have
                    // run on the owner's thread; without a synchronizer they run on the caller's
                    // thread.
                    synchronizeInvoke.Invoke(propChanged, new object[] { this, new PropertyChangedEventArgs(name) });
                }
                else
                {
                    propChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Always succeeds, so an unknown dynamic member reads as null instead of throwing.
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Routed through the indexer so dynamic writes also lock and notify.
            this[binder.Name] = value;
            return true;
        }


        #region TypeDescriptor Implementation
        /// <summary>
        /// Passing true makes TypeDescriptor use the class's own metadata rather than call back
        /// into this descriptor, which would recurse.
        /// </summary>
        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Reports the dictionary, not this object, as the owner of every property.
        /// </summary>
        public Object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this.dictionary;
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public Object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return GetProperties(new Attribute[0]);
        }

        /// <summary>
        /// Snapshots the keys under the lock. Each property takes its value's runtime type, or
        /// Object when the value is null; e.g. {Id: 3, Nota: null} gives Int32 and Object. The
        /// attributes filter is ignored.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var propiedades = new List<DynamicCustomPropertyDescriptor>();
            lock (thisLock)
            foreach (var item in this.dictionary)
            {
                propiedades.Add(new DynamicCustomPropertyDescriptor(item.Key, item.Value?.GetType() ?? typeof(object)));
            }
            return new PropertyDescriptorCollection(propiedades.ToArray());
        }

        public PropertyDescriptorCollection LeerPropiedades()
        {
            var propiedades = new List<DynamicCustomPropertyDescriptor>();
            lock (thisLock)
            foreach (var item in this.dictionary)
            {
                propiedades.Add(new DynamicCustomPropertyDescriptor(item.Key, item.Value?.GetType() ?? typeof(object)));
            }
            return new PropertyDescriptorCollection(propiedades.ToArray());
        }
        #endregion


        public bool Contains(object key)
        {
            return ((IDictionary)dictionary).Contains(key);
        }

        public void Add(object key, object value)
        {
            ((IDictionary)dictionary).Add(key, value);
        }

        /// <summary>
        /// Like Add and Remove, this bypasses the lock and raises no PropertyChanged.
        /// </summary>
        public void Clear()
        {
            ((IDictionary)dictionary).Clear();
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            return ((IDictionary)dictionary).GetEnumerator();
        }

        public void Remove(object key)
        {
            ((IDictionary)dictionary).Remove(key);
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)dictionary).CopyTo(array, index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IDictionary)dictionary).GetEnumerator();
        }

        /// <summary>
        /// Yields 0 for a missing key or a failed or overflowing conversion, and Convert turns null
        /// into 0. For example, "12" gives 12, "abc" gives 0, and 2.5 rounds to even, giving 2.
        /// </summary>
        public int LeerValorInt(string name)
        {
            lock (thisLock)
            {
                if (dictionary.ContainsKey(name))
                {
                    try
                    {
                        return Convert.ToInt32(dictionary[name]);
                    }
                    catch
                    {
                        return 0;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Same rules as LeerValorInt; strings parse with the current culture, so "1,5" may read
        /// differently from machine to machine.
        /// </summary>
        public decimal LeerValorDecimal(string name)
        {
            lock (thisLock)
            {
                if (dictionary.ContainsKey(name))
                {
                    try
                    {
                        return Convert.ToDecimal(dictionary[name]);
                    }
                    catch
                    {
                        return 0;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the live dictionary; changes made through it skip the lock and PropertyChanged.
        /// </summary>
        public Dictionary<string, object> Diccionario()
        {
            return this.dictionary;
        }
    }




    public class DynamicBindingList : BindingList<dsDynamicObject>, ITypedList
    {
        public DynamicBindingList() : base() { }
        public DynamicBindingList(List<dsDynamicObject> lista) : base(lista) { }

        /// <summary>
        /// Keeps, across all rows, the keys whose value is a JArray, a non-null JValue or a
        /// DynamicBindingList. A JValue column takes its inner value's type, and the others take
        /// DynamicBindingList. Distinct runs on the key and type together, so a key holding a
        /// string in one row and a long in another gives two columns. Plain CLR values and null
        /// JValues yield no column.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            var columnas = this.SelectMany(x => x.Keys.OfType<String>().Where(z => x[z] is JArray || (x[z] is JValue && ((JValue)x[z]).Value != null || x[z] is DynamicBindingList)).Select(y => new { Key = y, Tipo = x[y] is JValue ? ((JValue)x[y]).Value.GetType() : typeof(DynamicBindingList) })).Distinct();
            var items = new List<PropertyDescriptor>();
            foreach (var item in columnas)
            {
                items.Add(new DynamicCustomPropertyDescriptor(item.Key, item.Tipo));
            }
            return new PropertyDescriptorCollection(items.ToArray());
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            throw new NotImplementedException();
        }
    }


}
