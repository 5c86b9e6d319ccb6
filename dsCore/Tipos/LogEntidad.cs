/*
 * Data contract for one log entry. It records the acting user's Guid and name, the machine, the
 * entity id and name, the date, the action, the reason, an identifier and a description. Only a
 * parameterless constructor is declared, so entries are filled property by property.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public class LogEntidad 
    {
        #region Atributos
        [DataMemberAttribute()]
        public Int32 IdLog { get; set; }

        [DataMemberAttribute()]
        public Guid IdUsuario { get; set; }

        [DataMemberAttribute()]
        public Int32 IdEntidad { get; set; }

        /// <summary>
        /// Plain DateTime; its Kind is whatever the caller set.
        /// </summary>
        [DataMemberAttribute()]
        public DateTime Fecha { get; set; }

        [DataMemberAttribute()]
        public String Accion { get; set; }

        [DataMemberAttribute()]
        public String Motivo { get; set; }

        [DataMemberAttribute()]
        public Int32 Identificador { get; set; }

        [DataMemberAttribute()]
        public String Descripcion { get; set; }

        [DataMemberAttribute()]
        public String NombreUsuario { get; set; }

        [DataMemberAttribute()]
        public String Entidad { get; set; }

        [DataMemberAttribute()]
        public String Equipo { get; set; }

        #endregion

        #region Constructores

        public LogEntidad() { }

        #endregion
    }
}
