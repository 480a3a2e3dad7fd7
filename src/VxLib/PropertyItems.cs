/*
 * Lets shapes keep named values and shows them in a property grid. ShapeProperty holds one value
 * with its key, display name, type, presence state and read-only flag. ShapePropertyBag keeps a
 * list of these and, as an ICustomTypeDescriptor, hands the grid one descriptor per entry. Every
 * grid read or write goes through the bag's getter or setter delegate, with a PropertyEventArgs
 * carrying the entry and the value between them. merge builds a bag in which inherited entries
 * come from a parent bag. CubeSidePropertyBag gathers six side bitmaps and, once all are set,
 * builds a cube map and unlocks the cube map options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Vectrix3D.VxLib
{
    #region Delegates
    /// <summary>
    /// Both delegates of a ShapePropertyBag have this shape, and EntryDescriptor calls them with a
    /// new PropertyEventArgs for each grid read or write.
    /// </summary>
    public delegate void EditProperty(PropertyEventArgs e);
    #endregion

    #region Properties

    /// <summary>
    /// Carries the property asked about, and its value: read by a setter, filled by a getter.
    /// </summary>
    public class PropertyEventArgs : EventArgs
    {
        private ShapeProperty shapeProperty;
        private object value;

        public PropertyEventArgs(ShapeProperty shapeProperty, object value)
        {
            this.shapeProperty = shapeProperty;
            this.value = value;
        }

        public ShapeProperty ShapeProperty
        {
            get { return shapeProperty; }
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// A value that a shape holds under a key, or an entry of an options bag shown in the property grid.
    /// </summary>
    public class ShapeProperty
    {
        /// <summary>
        /// Present means the property holds its own value, and Inherit lets merge swap in the
        /// parent's entry of the same key. None is never changed by the Value setter. Visibility is
        /// stored as a property value, for example in "visibility".
        /// </summary>
        public enum PresenceState { Present, Inherit, None }
        public enum Visibility { Visible, Invisible, Inherit }

        private string key, displayName, description;
        private object value;
        private Type type;
        private PresenceState presence;
        private bool readOnly;
        private Attribute[] attributes;

        /// <summary>
        /// The key also serves as the display name, and the description and type stay null.
        /// </summary>
        public ShapeProperty(string key, object value, bool readOnly, PresenceState presence)
            : this(key, key, value, null, null, presence, readOnly)
        {
        }

        public ShapeProperty(string key, string displayName, Type type)
            : this(key, displayName, type, false)
        {
        }

        /// <summary>
        /// The value starts as null and the presence as None. Setting Value never promotes None, so
        /// HasPresentValue stays false unless Presence is set directly.
        /// </summary>
        public ShapeProperty(string key, string displayName, Type type, bool readOnly, params Attribute[] attributes)
            : this(key, displayName, null, null, type, PresenceState.None, readOnly, attributes)
        {
        }

        public ShapeProperty(string key, string displayName, object value, string description, Type type,
            PresenceState presence, bool readOnly, params Attribute[] attributes)
        {
            this.key = key;
            this.displayName = displayName;
            this.value = value;
            this.description = description;
            this.type = type;
            this.presence = presence;
            this.readOnly = readOnly;
            this.attributes = attributes;
        }

        public string Key
        {
            get { return key; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string Description
        {
            get { return description; }
        }

        public Type Type
        {
            get { return type; }
        }

        public Attribute[] Attributes
        {
            get { return attributes; }
        }

        /// <summary>Setting a value makes the property present, unless its presence is None.</summary>
        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                // For example, an Inherit property that is given a value becomes Present, so merge
                // keeps it instead of taking the parent's entry.
                if (presence != PresenceState.None)
                    presence = PresenceState.Present;
            }
        }

        public PresenceState Presence
        {
            get { return presence; }
            set { presence = value; }
        }

        public bool IsReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// False for an Inherit property that holds a value, and for a Present property whose value
        /// is null.
        /// </summary>
        public bool HasPresentValue
        {
            get { return presence == PresenceState.Present && value != null; }
        }
    }

    /// <summary>
    /// Properties under their keys. The property grid shows each of them under its display name,
    /// and reads and writes it through the getter and the setter.
    /// </summary>
    public class ShapePropertyBag : ICustomTypeDescriptor, IDisposable
    {
        /// <summary>
        /// Entries keep the order in which they were added, and GetProperties hands them out in
        /// that order. add does not check keys, so with duplicate keys the indexer finds only the
        /// first.
        /// </summary>
        private List<ShapeProperty> properties = new List<ShapeProperty>();
        /// <summary>
        /// Both delegates must be non-null by the time the grid reads or writes an entry, because
        /// EntryDescriptor invokes them without a check.
        /// </summary>
        private EditProperty getter, setter;
        /// <summary>
        /// When the owner is null, ToString returns an empty string.
        /// </summary>
        private ShapeProperty owner;

        public ShapePropertyBag(EditProperty getter, EditProperty setter)
            : this(getter, setter, null)
        {
        }

        /// <param name="owner">The property whose value the bag shows as its own.</param>
        public ShapePropertyBag(EditProperty getter, EditProperty setter, ShapeProperty owner)
        {
            this.getter = getter;
            this.setter = setter;
            this.owner = owner;
        }

        /// <summary>
        /// The copy has no owner.
        /// </summary>
        public ShapePropertyBag(ShapePropertyBag source, EditProperty getter, EditProperty setter)
            : this(source, getter, setter, null)
        {
        }

        /// <summary>Copies every property of the source, with a clone of each cloneable value.</summary>
        public ShapePropertyBag(ShapePropertyBag source, EditProperty getter, EditProperty setter, ShapeProperty owner)
            : this(getter, setter, owner)
        {
            // The copy gets new ShapeProperty objects, so its presence and read-only flags change
            // on their own. Values that are not ICloneable, and the attribute arrays, stay shared
            // with the source.
            foreach (ShapeProperty sp in source.properties)
            {
                object value = (sp.Value is ICloneable) ? ((ICloneable)sp.Value).Clone() : sp.Value;
                add(new ShapeProperty(sp.Key, sp.DisplayName, value, sp.Description, sp.Type, sp.Presence, sp.IsReadOnly, sp.Attributes));
            }
        }

        public void add(ShapeProperty sp)
        {
            properties.Add(sp);
        }

        public ShapeProperty this[string key]
        {
            // A linear search with ordinal string equality returns the first match, or null when
            // no entry has the key.
            get { return properties.Find(delegate(ShapeProperty sp) { return sp.Key == key; }); }
        }

        /// <summary>
        /// Own properties, where each one whose presence is Inherit is replaced by the parent's property of the same key.
        /// </summary>
        public static ShapePropertyBag merge(ShapePropertyBag parent, ShapePropertyBag own)
        {
            // The result uses the own bag's delegates, ignores the parent's delegates, and has no
            // owner.
            ShapePropertyBag bag = new ShapePropertyBag(own.getter, own.setter);
            foreach (ShapeProperty sp in own.properties)
            {
                ShapeProperty inherited = parent[sp.Key];
                // If own marks "material" as Inherit and parent has "material", the parent's
                // object itself goes in, so setting its Value through the merged bag changes the
                // parent. An Inherit key missing from parent keeps own's entry, and keys found
                // only in parent are left out.
                bag.add((sp.Presence == ShapeProperty.PresenceState.Inherit && inherited != null) ? inherited : sp);
            }
            return bag;
        }

        public override string ToString()
        {
            // This is the text shown for the bag as a whole, such as on the collapsed row of an
            // expandable grid entry.
            return (owner == null || owner.Value == null) ? string.Empty : owner.Value.ToString();
        }

        public void Dispose()
        {
            // Values stay in the list after disposal. A value that the copying constructor shared
            // rather than cloned is disposed for both bags.
            foreach (ShapeProperty sp in properties)
                if (sp.Value is IDisposable)
                    ((IDisposable)sp.Value).Dispose();
        }

        #region ICustomTypeDescriptor
        /// <summary>
        /// Each of these passes noCustomTypeDesc as true, so TypeDescriptor reads the class's own
        /// metadata instead of calling back into this descriptor.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return null; }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        /// <summary>
        /// This goes to the overload below, which ignores the attribute filter.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return ((ICustomTypeDescriptor)this).GetProperties(null); }
        /// <summary>
        /// The bag itself is the component handed to GetValue and SetValue.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // One descriptor is made per entry on every call, whatever the attributes asked for.
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
            foreach (ShapeProperty sp in properties)
                pdc.Add(new EntryDescriptor(this, sp));
            return pdc;
        }

        private class EntryDescriptor : PropertyDescriptor
        {
            private ShapePropertyBag bag;
            private ShapeProperty entry;

            /// <summary>
            /// The key becomes the descriptor's name, and the entry's attributes, such as editors
            /// or converters, go to the grid.
            /// </summary>
            public EntryDescriptor(ShapePropertyBag bag, ShapeProperty entry)
                : base(entry.Key, entry.Attributes)
            {
                this.bag = bag;
                this.entry = entry;
            }

            public override string DisplayName { get { return entry.DisplayName; } }
            public override string Description { get { return entry.Description; } }
            public override Type ComponentType { get { return typeof(ShapePropertyBag); } }
            public override bool IsReadOnly { get { return entry.IsReadOnly; } }
            public override Type PropertyType { get { return entry.Type; } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }

            public override object GetValue(object component)
            {
                // The component argument is unused: the read always goes through the bag this
                // descriptor was made for. If the getter leaves Value alone, the grid gets null.
                PropertyEventArgs e = new PropertyEventArgs(entry, null);
                bag.getter(e);
                return e.Value;
            }

            public override void SetValue(object component, object value)
            {
                // The entry's own Value is not touched here, so storing the value is left to the
                // setter.
                bag.setter(new PropertyEventArgs(entry, value));
                // a setter may change what the bag shows, such as which entries are read-only
                TypeDescriptor.Refresh(component);
            }
        }
        #endregion
    }

    /// <summary>
    /// The six side images of an environment cube map.
    /// </summary>
    public class CubeSidePropertyBag : ShapePropertyBag
    {
        // CubeMap's order: right, left, up, down, near, far
        private static readonly string[] sides = { "cubemap_xpos", "cubemap_xneg", "cubemap_ypos", "cubemap_yneg", "cubemap_zpos", "cubemap_zneg" };

        public CubeSidePropertyBag(EditProperty getter, EditProperty setter)
            : base(getter, setter)
        {
            // Each side starts with a null value and presence None, so tryYieldCubeMap does
            // nothing until the setter has stored a bitmap in every one of them.
            add(new ShapeProperty("cubemap_xpos", "Right (X+)", typeof(Bitmap)));
            add(new ShapeProperty("cubemap_xneg", "Left (X-)", typeof(Bitmap)));
            add(new ShapeProperty("cubemap_ypos", "Up (Y+)", typeof(Bitmap)));
            add(new ShapeProperty("cubemap_yneg", "Down (Y-)", typeof(Bitmap)));
            add(new ShapeProperty("cubemap_zpos", "Near (Z+)", typeof(Bitmap)));
            add(new ShapeProperty("cubemap_zneg", "Far (Z-)", typeof(Bitmap)));
        }

        /// <summary>
        /// Bitmaps are ICloneable, so the copy gets its own side images.
        /// </summary>
        public CubeSidePropertyBag(CubeSidePropertyBag source, EditProperty getter, EditProperty setter)
            : base(source, getter, setter)
        {
        }

        /// <summary>
        /// Once all six sides hold an image, sets the cube map of them and lets its options be edited.
        /// </summary>
        public void tryYieldCubeMap(ShapePropertyBag properties, ShapePropertyBag cubeOptBag)
        {
            // The first empty side ends the call. For example, with five of six sides set, no cube
            // map is made and the options stay as they were.
            foreach (string side in sides)
                if (this[side].Value == null)
                    return;
            Bitmap[] maps = new Bitmap[sides.Length];
            // the registry disposes the image it is given, and the side stays shown
            for (int i = 0; i < sides.Length; i++)
                maps[i] = MapRegistry.register(new Bitmap((Bitmap)this[sides[i]].Value));
            // Both bags must contain the keys used here, because the indexer returns null for a
            // missing key. Going through Value also turns an Inherit "cubemap" entry into Present.
            properties["cubemap"].Value = new CubeMap(maps);
            // The chained assignment unlocks all three options, and nothing here locks them again.
            cubeOptBag["cubemap_filtering"].IsReadOnly =
            cubeOptBag["cubemap_xtile"].IsReadOnly =
            cubeOptBag["cubemap_ytile"].IsReadOnly = false;
        }
    }
    #endregion

    #region Cloner

    /// <summary>
    /// Unlike ICloneable, clone returns the exact type, so callers need no cast.
    /// </summary>
    public interface ITypedCloneable<T>
    {
        T clone();
    }
    #endregion
}
