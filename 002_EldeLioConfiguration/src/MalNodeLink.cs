/*
 * Declares MalNodeLink, which adds no members to LoggerObjectWithDeleteProtection.
 */
namespace EldeLio
{
    public class MalNodeLink : LoggerObjectWithDeleteProtection
    {
    }
}
