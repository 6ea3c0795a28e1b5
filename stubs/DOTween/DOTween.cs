// Stand-in for DOTween (DG.Tweening): the game only imports the namespace and runs no tweens, so it holds no members.
namespace DG.Tweening
{
    public static class DOTween { }
}
