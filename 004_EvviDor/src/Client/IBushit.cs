/*
 * Callbacks for identified, team-bound objects that enter and leave bushes, both on their own and
 * in relation to another object.
 */
using Krowten.Core;
using EvviDor.Shared.Interface;

namespace EvviDor.Client
{
    public interface IBushit : IIdentifier, ITeam
    {
        void OnExitedBush(IBushit other);
        bool OnEnterBush();
        void OnExitBush();
        void OnEnterBush(IBushit other);
        void OnEnteredBush(IBushit other);
    }
}
