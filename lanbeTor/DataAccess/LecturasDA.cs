/*
 * Plugs entity-specific row mapping into the generic DataList reader. Both overrides pass an
 * entity key to one switch, which sets the MetodoRellenarLista delegate to the matching fill
 * method and TipoDato to the matching entity type. The key comes from NombreEntidad in one hook
 * and from Criterio.Entidad in the other. Each fill method takes an object, casts it to its own
 * type and copies columns of the current reader row into it by name.
 */
using Microsoft.Extensions.Configuration;
using System.Dynamic;
using dsCore2.DataAccess;
using dsCore.Tipos;

namespace lanbeTor.DataAccess
{
    public class LecturasDA : DataList
    {
        public LecturasDA(IConfiguration configuration) : base(configuration, null)
        {
            string connectionString = _configuration.GetConnectionString("DefaultConnection");
        }

        /// <summary>
        /// Informe and InformePY share one mapping. A key with no matching case assigns neither
        /// MetodoRellenarLista nor TipoDato, so whatever values they already held stay in place.
        /// </summary>
        private void AsignarMetodoRellenoGenerico(string entidadRelleno)
        {
            switch (entidadRelleno)
            {
                case "Informe":
                case "InformePY":
                    MetodoRellenarLista = new RellenarListaDelegate(metodoRellenoInforme);
                    // Each case sets the delegate and TipoDato as a pair. A fill method returns
                    // without writing anything when handed an object of another type, because its
                    // as cast gives null.
                    TipoDato = typeof(Informe);
                    break;

                case "TipoDoc":
                    MetodoRellenarLista = new RellenarListaDelegate(MetodoRellenoAuxiliar);
                    TipoDato = typeof(Auxiliar);
                    break;
                case "Layout":
                    MetodoRellenarLista = new RellenarListaDelegate(MetodoRellenoLayout);
                    TipoDato = typeof(Layout);
                    break;
                case "FiltroAplicacion":
                    MetodoRellenarLista = new RellenarListaDelegate(MetodoRellenoFiltroLayout);
                    TipoDato = typeof(FiltroLayout);
                    break;
                case "FechaLayout":
                    MetodoRellenarLista = new RellenarListaDelegate(MetodoRellenoFechaLayout);
                    TipoDato = typeof(FechaLayout);
                    break;

                case "Semana":
                    MetodoRellenarLista = new RellenarListaDelegate(metodoRellenoSemana);
                    TipoDato = typeof(Semana);
                    break;
                case "RangoPred":
                    MetodoRellenarLista = new RellenarListaDelegate(metodoRellenoRangoPred);
                    TipoDato = typeof(RangoPred);
                    break;
            }
        }

        private void metodoRellenoSemana(object entidad)
        {
            Semana sem = entidad as Semana;
            if (sem == null) return;

            // The week number comes from column NS as a byte, with FI and FF as the start and end
            // dates.
            sem.Num = AsignaByte("NS");
            sem.FecIni = AsignaFecha("FI");
            sem.FecFin = AsignaFecha("FF");

        }

        private void metodoRellenoRangoPred(object entidad)
        {
            RangoPred res = entidad as RangoPred;
            if (res == null) return;
            res.IDRangoPred = AsignaEntero("IDRangoPred");
            res.Descripcion = AsignaCadena("Descripcion");
            res.PerI = AsignaCadena("PerI");
            res.CantiI = AsignaEntero("CantiI");
            res.PerF = AsignaCadena("PerF");
            res.CantiF = AsignaEntero("CantiF");
            res.FecIni = AsignaFechaNull("FecIni");
            res.FecFin = AsignaFechaNull("FecFin");
        }

        private void MetodoRellenoFechaLayout(object entidad)
        {
            FechaLayout fechaLayout = entidad as FechaLayout;
            if (fechaLayout == null) return;
            fechaLayout.IDFecLy = AsignaEntero("IDFecLy");
            fechaLayout.FieldName = AsignaCadena("FieldName");
            fechaLayout.Checked = AsignaBool("Checked");
            fechaLayout.IdLayout = AsignaEntero("IdLayout");
        }

        private void MetodoRellenoLayout(object entidad)
        {
            Layout layout = entidad as Layout;
            if (layout == null) return;
            // Property and column names differ here: IDLayout comes from IDLayoutAplicacion and
            // Datos from the Layout column.
            layout.IDLayout = AsignaEntero("IDLayoutAplicacion");
            layout.Nombre = AsignaCadena("Nombre");
            layout.Datos = AsignaCadena("Layout");
            layout.Vista = AsignaCadena("Vista");
            layout.Tipo = AsignaCadena("Tipo");
            layout.Defecto = AsignaBool("Defecto");
            layout.IdUsuario = AsignaEntero("IdUsuario");
            // The saved filter columns go into a dynamic ExpandoObject. FiltroBBDD therefore
            // exposes Modo, Periodo, FecI, FecF, FecRef, Unes and IdRangoPred as members added at
            // run time, and a misspelled member name only fails when it is used.
            dynamic exObj = new ExpandoObject();
            exObj.Modo = AsignaCadena("Modo");
            exObj.Periodo = AsignaCadena("Periodo");
            exObj.FecI = AsignaFechaNull("FecI");
            exObj.FecF = AsignaFechaNull("FecF");
            exObj.FecRef = AsignaCadena("FecRef");
            exObj.Unes = AsignaCadena("Unes");
            exObj.IdRangoPred = AsignaEntero("IdRangoPred");
            layout.FiltroBBDD = exObj;
        }

        private void MetodoRellenoFiltroLayout(object entidad)
        {
            FiltroLayout filtro = entidad as FiltroLayout;
            if (filtro == null) return;
            // IDFiltro reads IDFiltroAplicacion and Datos reads the Filtro column.
            filtro.IDFiltro = AsignaEntero("IDFiltroAplicacion");
            filtro.Nombre = AsignaCadena("Nombre");
            filtro.Datos = AsignaCadena("Filtro");
            filtro.Vista = AsignaCadena("Vista");
            filtro.Defecto = AsignaBool("Defecto");
        }


        private void MetodoRellenoAuxiliar(object entidad)
        {
            Auxiliar auxiliar = entidad as Auxiliar;
            if (auxiliar == null) return;
            // Auxiliar maps just the ID and Descripcion columns and is used for the TipoDoc key.
            auxiliar.Id = AsignaEntero("ID");
            auxiliar.Descripcion = AsignaCadena("Descripcion");
        }


        private void metodoRellenoInforme(object entidad)
        {
            Informe reporte = entidad as Informe;
            if (reporte == null) return;
            reporte.IDInforme = AsignaEntero("IdInforme");
            reporte.Titulo = AsignaCadena("Titulo");
            // Ubicacion is filled from the Archivo column and Origen from Manejador.
            reporte.Ubicacion = AsignaCadena("Archivo");
            reporte.Origen = AsignaCadena("Manejador");
            reporte.Localizacion = AsignaCadena("Localizacion");
            reporte.Opcion = AsignaCadena("Opcion");
        }


        protected override void AsignarMetodoLeerUno()
        {
            AsignarMetodoRellenoGenerico(NombreEntidad);
        }

        protected override void AsignarMetodoRelleno()
        {
            AsignarMetodoRellenoGenerico(Criterio.Entidad);
        }

    }
}
