/*
 * Declares a parameterless, void-returning delegate type in the SpriteParticleEmitter namespace.
 */
namespace SpriteParticleEmitter
{
    public delegate void SimpleEvent();
}
