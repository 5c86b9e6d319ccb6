/*
 * Describes one search filter condition (field name, comparison operator, value, DbType and
 * logical link) that can hold nested child conditions, along with the binding list that holds
 * these conditions. The list sets each inserted item's Padre to itself and clears it on removal.
 * Each property setter of a condition compares against the current value, and only on a real
 * change, while the condition sits in a list, asks that list to reset the item's position, so
 * bound views get an item-changed notification.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;

namespace dsCore.Buscador
{
    /// <summary>
    /// Clase que describe un campo de búsqueda
    /// </summary>
    [DataContract]
    [Serializable]
    public class CampoBusqueda
    {
        #region CONSTRUCTORES

        /// <summary>
        /// Permanente is not assigned here, so it stays false, unlike the parameterised constructor
        /// where it defaults to true; Padre is null, so none of these assignments notify any list.
        /// </summary>
        public CampoBusqueda()
        {
            NombreCampo = "";
            Operador = TOperador.Igual;
            Valor = null;
            Tipo = DbType.Object;
            Enlace = TEnlace.Y;
            Padre = null;
            Hijos = new ListaCamposBusqueda();
        }

        /// <summary>
        /// When permanente is omitted it is true; Hijos starts as a new empty list, so each field
        /// has its own children.
        /// </summary>
        public CampoBusqueda(string nombreCampo, TOperador operador, object valor, DbType tipo, TEnlace enlace, bool permanente = true)
        {
            NombreCampo = nombreCampo;
            Operador = operador;
            Valor = valor;
            Tipo = tipo;
            Enlace = enlace;
            Permanente = permanente;
            Padre = null;
            Hijos = new ListaCamposBusqueda();
        }

        public CampoBusqueda(ListaCamposBusqueda campos, string nombreCampo, TOperador operador, object valor, DbType tipo, TEnlace enlace, bool permanente) : this(nombreCampo, operador, valor, tipo, enlace, permanente)
        {
            // Replaces the empty child list made by the chained constructor with the caller's
            // list, which is held by reference and may be null.
            Hijos = campos;
        }

        #endregion

        #region variables privadas

        private string _nombreCampo;
        private TOperador _operador;
        private object _valor;
        private DbType _tipo;
        private TEnlace _enlace;

        #endregion

        #region PROPIEDADES

        /// <summary>
        /// Nombre Campo
        /// </summary>
        [DataMember]
        public string NombreCampo
        {
            get
            {
                return _nombreCampo;
            }
            set
            {

                // Returning on an unchanged value keeps repeated assignments from resetting the
                // parent's item and raising redundant list change events.
                if (NombreCampo == value)
                {
                    return;
                }

                _nombreCampo = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Tipo operador
        /// </summary>
        [DataMember]
        public TOperador Operador
        {
            get
            {
                return _operador;
            }
            set
            {
                if (Operador == value)
                {
                    return;
                }
                _operador = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Valor del campo
        /// </summary>
        [DataMember]
        public object Valor
        {
            get
            {
                return _valor;
            }
            set
            {
                // Both sides are typed object, so this compares references: assigning 5 again as a
                // newly boxed int still counts as a change and notifies the list.
                if (Valor == value)
                {
                    return;
                }
                _valor = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Tipo
        /// </summary>
        [DataMember]
        public DbType Tipo
        {
            get
            {
                return _tipo;
            }
            set
            {
                if (Tipo == value)
                {
                    return;
                }
                _tipo = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Type Enlace
        /// </summary>
        [DataMember]
        public TEnlace Enlace
        {
            get
            {
                return _enlace;
            }
            set
            {
                if (Enlace == value)
                {
                    return;
                }

                _enlace = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Dato permanente
        /// </summary>
        [DataMember]
        public bool Permanente { get; set; }

        /// <summary>
        /// This is set when the field is inserted into a list and cleared when it is removed, and is
        /// used to find the field's position for change notifications. It is not serialized: the
        /// list sets it again when the field is added back.
        /// </summary>
        public ListaCamposBusqueda Padre { get; set; }

        /// <summary>
        /// Children are serialized with the field; each nested item gets its Padre only when
        /// inserted into this list, not through this setter.
        /// </summary>
        [DataMember]
        public ListaCamposBusqueda Hijos { get; set; }

        #endregion

        #region METODOS PRIVADOS

        private void OnChanged()
        {

            if (Padre == null)
            {
                return;
            }

            // CampoBusqueda does not override Equals, so IndexOf finds this exact instance by
            // reference; ResetItem then raises an ItemChanged ListChanged event for that index.
            Padre.ResetItem(Padre.IndexOf(this));
        }

        #endregion
    }

    /// <summary>
    /// Clase que describe la lista de campos de búsqueda
    /// </summary>
    [Serializable]
    public class ListaCamposBusqueda : BindingList<CampoBusqueda>
    {
        protected override void InsertItem(int index, CampoBusqueda item)
        {
            // Padre is set before the base insert so handlers of the insert's change event can
            // already locate the field; Add and Insert both route through here.
            item.Padre = this;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Padre is cleared first so later edits to the removed field stop notifying this list.
            this[index].Padre = null;
            base.RemoveItem(index);
        }
    }
}
