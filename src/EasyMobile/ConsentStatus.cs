/*
 * Three consent states, with Unknown as 0, the default value.
 */
using UnityEngine;

namespace EasyMobile
{
    public enum ConsentStatus
    {
        Unknown,
        Granted,
        Revoked
    }
}
