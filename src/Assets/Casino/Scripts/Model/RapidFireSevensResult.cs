/*
 * DDSpinResult under its own name, adding no members.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Model
{
    public class RapidFireSevensResult : DDSpinResult
    {
        public RapidFireSevensResult()
        {
        }
    }
}
