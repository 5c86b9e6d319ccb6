/*
 * Extends IEntidadTrans so implementers also expose a settable Guid key PK.
 */
using System;

namespace lanbeTor.Entidades
{
    public interface IEntidadTransPK : IEntidadTrans
    {
        Guid PK { get; set; }
    }
}
