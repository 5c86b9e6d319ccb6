/*
 * Data class in which IdVersion, NLicencias and NTerminales are nullable, so an unset value is
 * kept apart from zero.
 */
using dsCore.Tipos;
using System.Collections.Generic;

namespace lanbeTor.Entidades
{
    public class AppInstalacion
    {

        public int IDAppInstalacion { get; set; }
        public int IdInstalacion { get; set; }
        public int IdAplicacion { get; set; }
        public int IdTipoApp { get; set; }
        public string Plataforma { get; set; }
        public int? IdVersion { get; set; }
        public int IdTipoDespliegue { get; set; }
        public int? NLicencias { get; set; }
        public int? NTerminales { get; set; }
        public bool MTerminales { get; set; }
        public bool AsociarEmp { get; set; }
        public string URLTrabajo { get; set; }
        public string URLEnvio { get; set; }
        public string URLActuRemota { get; set; }
        /// <summary>
        /// Unlike the lists on Aplicacion and Instalacion, this one has no initializer and is null
        /// until assigned.
        /// </summary>
        public List<Terminal> Terminales { get; set; }
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
