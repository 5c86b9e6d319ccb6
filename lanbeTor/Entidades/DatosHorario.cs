using System;

namespace lanbeTor.Entidades
{
    /// <summary>
    /// Resultado de comprobar a un empleado contra su horario: el turno que tiene definido para la
    /// fecha y si la hora cae dentro de él.
    /// </summary>
    public class DatosHorario
    {
        public int IdEmpleado { get; set; }
        public string NIF { get; set; }
        public string NominaSemanal { get; set; }
        public DateTime Fecha { get; set; }
        public string Jornada { get; set; }
        public string Turno { get; set; }
        public DateTime? HI { get; set; }
        public DateTime? HF { get; set; }
        public bool EnHorario { get; set; }
    }
}
