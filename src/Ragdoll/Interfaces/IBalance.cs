namespace Ragdoll.Interfaces
{
    // Keeping a ragdoll fighter at its height and upright.
    interface IBalance
    {
        void GetHeight();
        void KeepUpRight();
        void MidAirBalance();
        void MidAirRotationControl();
        void CharacterGetUp();
        void CharacterStop();
    }
}
