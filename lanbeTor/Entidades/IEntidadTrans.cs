/*
 * Contract for entities exposing a settable TTipoTransaccion value.
 */
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    public interface IEntidadTrans
    {
        TTipoTransaccion TipoTrans { get; set; }
    }
}
