/*
 * Accepts a posted Empleado, fills missing fields with fixed defaults, and returns with status 200
 * the DatosHorario that TurnoDA.VerificarHorario produces for it. A null body or any exception
 * yields a 409 with a message.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using lanbeTor.Entidades;
using lanbeTor.DataAccess;

namespace lanbeTor.Controllers
{
    public class VerificarHorarioController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        private readonly HttpClient _httpClient;

        public VerificarHorarioController(IConfiguration configuration, HttpClient httpClient)
        {
            _configuration = configuration;
            _httpClient = httpClient;
        }

        [HttpPost]
        public async Task<IActionResult> VerificarHorario([FromBody] Empleado empleado)
        {
            try
            {
                // Validar parámetros
                if (empleado == null)
                {
                    return StatusCode(StatusCodes.Status409Conflict, "Error, faltan parámetros");
                }

                // emp is the same object as empleado, so the following assignments change the
                // bound body itself. NominaSemanal is always overwritten, and an IDEmpleado of 0
                // or a null or empty NIF is replaced by a fixed value before the data call.
                Empleado emp = empleado;

                emp.NominaSemanal = "Nómina Mensual\r\n";
                if (emp.IDEmpleado == 0)
                    emp.IDEmpleado = 18100;
                if (string.IsNullOrEmpty(emp.NIF))
                    emp.NIF = "00000000T";

                TurnoDA dA = new TurnoDA(_configuration);

                DatosHorario datos = dA.VerificarHorario(emp);

                return StatusCode(StatusCodes.Status200OK, datos);
            }
            catch (Exception ex)
            {
                return StatusCode(StatusCodes.Status409Conflict, ex.Message);
            }

        }

    }
}
