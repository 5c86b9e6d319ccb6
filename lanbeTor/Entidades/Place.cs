/*
 * Serializable data contract; with no DataMember Name, the snake_case property names become the
 * serialized names.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContractAttribute]
    public class Place
    {
        [DataMember]
        public string place_id { get; set; }
        [DataMember]
        public string display_name { get; set; }

    }

   
}
