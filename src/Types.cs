/*
 * Enums shared by the game's components, covering monsters, NPCs, player state, projectiles,
 * resources and endings.
 */
namespace ZENTETRA 
{
    public enum MonsterType
    {
        Zombie,
        Sceleton,
        Witch,
        Slime,
        DarkMage
    }
    public enum NPCType 
    {
        KindSceleton,
        KindWitch
    }
    public enum PetyaCondition
    {
        Idle,
        Run,
        Attack
    }
    public enum BulletType
    {
        Bullet,
        Stone,
        Knife
    }
    /// <summary>
    /// These values double as inventory indices, as in the cast of Wood to int.
    /// </summary>
    public enum MineralResourceType
    {
        Stone,
        Wood,
        Bone,
        Cristal
    }
    /// <summary>
    /// Bad comes from a destroyed Structure, Neutral from AttemptToPlaguePetya, and Good from
    /// finishing all five waves.
    /// </summary>
    public enum GameOverType 
    {
        Bad,
        Neutral, 
        Good
    }
}
