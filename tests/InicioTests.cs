/*
 * Checks through the shared in-process host that a GET to the Inicio read action answers 200 with
 * the fixed start-up message as its whole body.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    [Collection("programa")]
    public class InicioTests
    {
        private readonly Programa _p;
        public InicioTests(Programa p) { _p = p; }

        [Fact]
        public async Task LeerP_dice_que_el_programa_se_ha_iniciado()
        {
            var r = await _p.Get("/Inicio/LeerP");
            Assert.Equal(HttpStatusCode.OK, r.Estado);
            Assert.Equal("lanbeTor se ha inicializado correctamente", r.Texto);
        }
    }
}
