/*
 * Shared data types for the dsCore library: interfaces for ordered draggable items, entities with
 * a nullable integer id, containers that finish an edit and items that can be voided, plus enums
 * for parameter direction, transaction kind, direction, change reason, mail server and search
 * mode. The remaining classes are mostly property bags. Those marked [DataContract] are serialized
 * only through their [DataMember] properties, so an unmarked property is neither sent nor
 * received. Apart from constructors, ToString overrides and one explicit interface member, there
 * is no logic here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Dynamic;
namespace dsCore.Tipos
{
	/// <summary>
	/// Items carry a decimal order value and an untyped group object, so any object can serve as
	/// the group.
	/// </summary>
	public interface IDSDraggable
	{
		Decimal Orden { get; set; }
		Object GrupoDrag { get; set; }
	}
	/// <summary>
	/// The id is read-only and nullable. Auxiliar implements it with its own settable property,
	/// while RangoPred maps it explicitly from IDRangoPred.
	/// </summary>
	public interface IEntidadConId
	{
		Int32? Id { get; }
	}
	public interface IListaContenedora
	{
		void FinalizarEdicion();
	}
	/// <summary>
	/// Entrada is the first member, so a ParametroProc built with the parameterless constructor
	/// reads as an input parameter.
	/// </summary>
	public enum TTipoParametro
	{
		Entrada, Salida, EntradaSalida, Xml
	}
	/// <summary>
	/// Modificacion is the first member and therefore the default, so any TipoTrans property that
	/// is never assigned reads as a modification. Reordering members changes the numeric values of
	/// every existing entry.
	/// </summary>
	public enum TTipoTransaccion
	{
		Modificacion, Insercion, Borrado, ModificacionH, Confirmacion,
		Ninguna, ModificarSinCheckConcurrencia, consultar
	}
	public enum TSentido
	{
		Abajo, Arriba
	}
	public enum TMotivoCambio
	{
		/// <summary>
		/// SinEspecificar comes first, so an unassigned TMotivoCambio means no reason was given.
		/// </summary>
		SinEspecificar, Navegacion, Cancelacion, Aceptacion,
		Insercion, Borrado
	}
	public enum ServidorEmail
	{
		Outlook, GMAIL, AOL, Yahoo, Otros
	}
	public enum TipoBusqueda
	{
		Global, Simple, Avanzada, Tactil
	}
	public class DatosConfVista
	{
		public String Tipo { get; set; }
		public String Nombre { get; set; }
		public String Layout { get; set; }
		public Boolean Defecto { get; set; }
		public Boolean Todos { get; set; }
		public Boolean FiltrarBBDD { get; set; }
	}
	public class DatosConfFiltro
	{
		public String Nombre { get; set; }
		public String FiltroRejilla { get; set; }
		public Boolean Defecto { get; set; }
		public Boolean Todos { get; set; }
	}
	#region CLASE PARA ENVIAR MENSAJES AL CLIENTE
	/// <summary>
	/// Tamano is Int64, so file sizes above Int32.MaxValue fit.
	/// </summary>
	[DataContract]
	public class MensajeRespuesta
	{
		[DataMember]
		public Boolean Existente { get; set; }
		[DataMember]
		public String Contenido { get; set; }
		[DataMember]
		public String Archivo { get; set; }
		[DataMember]
		public Int64 Tamano { get; set; }
		[DataMember]
		public Boolean canUpload { get; set; }
		[DataMember]
		public String Resultado { get; set; }
  }			
	#endregion
	#region CLASES PARA DESERIALIZAR LOS PARAMETROS RECIBIDOS DESDE EL CLIENTE, EN FORMATO JSON
	/// <summary>
	/// When both attributes are present, the data contract serializer follows [DataContract] and
	/// writes only the [DataMember] properties.
	/// </summary>
	[Serializable]
	[DataContract]
	public class Auxiliar : IEntidadConId
	{
		[DataMember]
		public Int32? Id { get; set; }
		[DataMember]
		public String Descripcion { get; set; }
		[DataMember]
		public TTipoTransaccion TipoTrans { get; set; }
	}
	[Serializable]
	[DataContract]
	public class ResultadoIM
	{
		[DataMember]
		public Int32 Identidad { get; set; }
		/// <summary>
		/// The timestamp is a raw byte array with no length check here. It is null until it is
		/// assigned.
		/// </summary>
		[DataMember]
		public Byte[] TimeStamp { get; set; }
	}
	[Serializable]
	[DataContract]
	public class RangoFechas
	{
		[DataMember]
		public DateTime FechaInicial { get; set; }
		[DataMember]
		public DateTime FechaFinal { get; set; }
	}
	[Serializable]
	[DataContract]
	public class ParametroProc
	{
		/// <summary>
		/// Assigns the four values unchanged and validates none of them, so a null name or type is
		/// kept as given.
		/// </summary>
		public ParametroProc(string nombre, Type tipoDato, Object valor, TTipoParametro tipoParametro)
		{
			NombreParametro = nombre;
			TipoDato = tipoDato;
			Valor = valor;
			TipoParametro = tipoParametro;
		}

		/// <summary>
		/// Leaves the name, type and value null and the direction at Entrada.
		/// </summary>
		public ParametroProc() { }
		[DataMember]
		public String NombreParametro { get; set; }
		[DataMember]
		public Type TipoDato { get; set; }
		[DataMember]
		public Object Valor { get; set; }
		[DataMember]
		public TTipoParametro TipoParametro { get; set; }
	}
	[Serializable]
	[DataContract]
	public class Procedimiento
	{
		[DataMember]
		public String NombreProcedimiento { get; set; }
		/// <summary>
		/// TimeOut defaults to 0 when it is not set.
		/// </summary>
		[DataMember]
		public int TimeOut { get; set; }
		/// <summary>
		/// Not initialized, so the list stays null until a caller or the deserializer assigns it.
		/// </summary>
		[DataMember]
		public List<ParametroProc> ListaParametros { get; set; }
	}
	[Serializable]
	[DataContract]
	public class ResultadoExisteRelacion
	{
		public ResultadoExisteRelacion() { }
		/// <summary>
		/// The third argument, idCliPro, is stored in IdClipro. All three values are copied as
		/// given.
		/// </summary>
		public ResultadoExisteRelacion(Int32 resultado, Int32 idRelacion, Int32 idCliPro)
		{
			Resultado = resultado;
			IdRelacion = idRelacion;
			IdClipro = idCliPro;
		}

		[DataMember]
		public Int32 Resultado { get; set; }
		[DataMember]
		public Int32 IdRelacion { get; set; }
		[DataMember]
		public Int32 IdClipro { get; set; }
	}
	#endregion

	#region CLASES PARA NAVEGAR
	public sealed class CacheNavegacion
	{
		/// <summary>
		/// Starts with an empty list so callers can add results at once. The public setter can
		/// still replace it, including with null.
		/// </summary>
		public CacheNavegacion()
		{
			ListaResultados = new List<Object>();
		}

		public List<Object> ListaResultados { get; set; }
		/// <summary>
		/// Defaults to 0, the first position of ListaResultados, even while the list is empty.
		/// </summary>
		public Int32 PosicionSeleccionado { get; set; }
		public Boolean Inicio { get; set; }
		public Boolean Fin { get; set; }
		public Int32 TotalRegistros { get; set; }
		public String Vista { get; set; }
		public String CampoOrden { get; set; }
		public String CampoClave { get; set; }
		public Boolean AltaOModificacion { get; set; }
		public Boolean Todos { get; set; }
	}
	#endregion

	#region ATRIBUTOS PARA ESPECIFICAR PROPIEDADES DE LOS OBJETOS QUE SE PASEN A LA RUTINA DE IMPRESION GENERICA.
	/// <summary>
	/// AttributeUsage limits this marker to classes. The other markers below omit it and so fall
	/// back to the defaults: any target, one use per target, inherited.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	[Serializable]
	public class ImprimibleAttribute : Attribute
	{
		/// <summary>
		/// Each marker overrides ToString to return a readable label instead of the type name.
		/// </summary>
		public override String ToString()
		{
			return "Imprimible";
		}
	}
	public class NoIncorporableAttribute : Attribute
	{
		public override String ToString()
		{
			return "No Incorporable";
		}
	}
	public class NoEnRejillaAttribute : Attribute
	{

		public override String ToString()
		{
			return "No En Rejilla";
		}
	}
	public class MergeAttribute : Attribute
	{
		public override String ToString()
		{
			return "Merge";
		}
	}
	public class AgrupableAttribute : Attribute
	{
		public override String ToString()
		{
			return "Agrupable";
		}
	}
	#endregion
	#region CLASES PARA OBJETOS
	[Serializable]
	[DataContract]
	public class DocumentoExt
	{
		[DataMember]
		public Int32 IDDocumentoExt { get; set; }
		[DataMember]
		public String Descripcion { get; set; }
		[DataMember]
		public String Documento { get; set; }
		[DataMember]
		public String DocSave { get; set; }
		[DataMember]
		public DateTime Fecha { get; set; }
		[DataMember]
		public Int32? IdTipoDocumento { get; set; }
		[DataMember]
		public String Origen { get; set; }
		[DataMember]
		public Int32 IdOrigen { get; set; }
		[DataMember]
		public Boolean ModF { get; set; }
		[DataMember]
		public Boolean ArcSus { get; set; }
		[DataMember]
		public Decimal Orden { get; set; }
		[DataMember]
		public TTipoTransaccion TipoTrans { get; set; }

	}
	//---------- Para poder serializar un Diccionario
	[Serializable]
	[XmlType(TypeName = "Par")]//con esto indicamos que el nombre que ha de usar en los ficheros es "Par" porque el generico es <TK,TV> que dan errores.
	public struct DsKeyValuePair<TK, TV>
	{
		public TK Key { get; set; }
		public TV Value { get; set; }

		/// <summary>
		/// Calling this() zero-initializes the struct first, which lets the constructor assign
		/// through the auto-property setters.
		/// </summary>
		public DsKeyValuePair(TK k, TV v)
			: this()
		{
			this.Key = k;
			this.Value = v;
		}
	}
	#endregion

	public class Verificacion
	{
		public Int32? IdUsuario { get; set; }
		public Guid? IdUsuarioDSW { get; set; }
		public Int32? IdMotivo { get; set; }
		public String Desc { get; set; }
		public Boolean AccionCancelada { get; set; }

	}

	public class DatosImpr
	{
		public Int32? IdUsuario { get; set; }
		public String Listado { get; set; }
		public String Impresora { get; set; }
		public Byte NCopias { get; set; }
		public Boolean Visualizar { get; set; }
		public Boolean AccionCancelada { get; set; }

	}

	[Serializable]
	[DataContract]
	public class RangoPred: IEntidadConId

	{
		[DataMember]
		public Int32 IDRangoPred { get; set; }
		[DataMember]
		public String Descripcion { get; set; }
		[DataMember]
		public Byte[] TS { get; set; }
		[DataMember]
		public TTipoTransaccion TipoTrans { get; set; }
		[DataMember]
		public string PerI { get; set; }
		[DataMember]
		public int CantiI { get; set; }
		[DataMember]
		public string PerF { get; set; }
		[DataMember]
		public int CantiF { get; set; }
		[DataMember]
		public DateTime? FecIni { get; set; }
		[DataMember]
		public DateTime? FecFin { get; set; }
		[DataMember]
		public int? IdLayout { get; set; }
		/// <summary>
		/// Explicit implementation: Id is reachable only through an IEntidadConId reference. It has
		/// no [DataMember], so it is not serialized.
		/// </summary>
		Int32? IEntidadConId.Id { get { return IDRangoPred; } }
	}

	[Serializable]
	[DataContract]
	public class Layout
	{
		[DataMember]
		public int IDLayout { get; set; }
		[DataMember]
		public string Vista { get; set; }
		[DataMember]
		public string Nombre { get; set; }
		[DataMember]
		public string Datos { get; set; }
		[DataMember]
		public string Tipo { get; set; }
		[DataMember]
		public bool Defecto { get; set; }
		[DataMember]
		public Int32? IdUsuario { get; set; }
		/// <summary>
		/// The filter is an ExpandoObject, so its members are added at run time and are not fixed
		/// by this class.
		/// </summary>
		[DataMember]
		public ExpandoObject FiltroBBDD { get; set; }
	}

	[Serializable]
	[DataContract]
	public class FiltroLayout
	{
		[DataMember]
		public int IDFiltro { get; set; }
		[DataMember]
		public string Vista { get; set; }
		[DataMember]
		public string Nombre { get; set; }
		[DataMember]
		public string Datos { get; set; }
		[DataMember]
		public bool Defecto { get; set; }

	}

	[DataContract]
	public class FechaLayout
	{
		[DataMember]
		public int IDFecLy { get; set; }
		[DataMember]
		public string FieldName { get; set; }
		/// <summary>
		/// NombreMostrar has no [DataMember], so the serializer drops it and it always arrives null
		/// or unchanged on the other side.
		/// </summary>
		public string NombreMostrar { get; set; }
		[DataMember]
		public bool Checked { get; set; }
		[DataMember]
		public int IdLayout { get; set; }
	}

	[DataContract]
	public class AgrupaLayout
	{
		[DataMember]
		public int IDAgrupaLy { get; set; }
		[DataMember]
		public string Nombre { get; set; }
		[DataMember]
		public int IdLayout { get; set; }
	}

	[DataContract]
	public class Semana
	{
		/// <summary>
		/// Byte limits the week number to 0 through 255.
		/// </summary>
		[DataMember]
		public Byte Num { get; set; }
		[DataMember]
		public DateTime FecIni { get; set; }
		[DataMember]
		public DateTime FecFin { get; set; }
	}

	[DataContract]
	public class RejillaLy
	{
		[DataMember]
		public string Nombre { get; set; }
		[DataMember]
		public string Layout { get; set; }
	}

	[DataContract]
	public class ConfigLy
	{
		[DataMember]
		public int Id { get; set; }
		[DataMember]
		public string Layout { get; set; }
		[DataMember]
		public string OpcionVista { get; set; }
		[DataMember]
		public string Aplicacion { get; set; }
		[DataMember]
		public string Estados { get; set; }
		/// <summary>
		/// Null until assigned, like the other lists in this file.
		/// </summary>
		[DataMember]
		public List<RejillaLy> Rejillas { get; set; }
	}

	public interface IAnulable
	{
		Boolean Anulado { get; set; }
	}
}
