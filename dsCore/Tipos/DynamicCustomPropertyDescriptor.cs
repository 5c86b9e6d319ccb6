using System;
using System.Collections;
using System.ComponentModel;

namespace dsCore.Tipos
{
    /// <summary>
    /// Propiedad de un registro clave-valor: lee y escribe la clave de su nombre en el diccionario
    /// del componente (el dsDynamicObject o el diccionario que lo respalda).
    /// </summary>
    public class DynamicCustomPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type _tipo;

        public DynamicCustomPropertyDescriptor(string nombre, Type tipo) : base(nombre, null)
        {
            _tipo = tipo;
        }

        public override Type ComponentType => typeof(dsDynamicObject);
        public override bool IsReadOnly => false;
        public override Type PropertyType => _tipo;
        public override bool CanResetValue(object component) => false;
        public override object GetValue(object component) => ((IDictionary)component)[Name];
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value) => ((IDictionary)component)[Name] = value;
        public override bool ShouldSerializeValue(object component) => false;
    }
}
