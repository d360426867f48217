/*
 * Map type for the client that adds nothing to MapComposer and uses its behaviour as it is.
 */
using UnityEngine;

using EvviDor.Shared;
using EvviDor.Shared.Component;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class MapController : MapComposer
    {
    }

}
