/*
 * Plays a customer's Spine animations. Once SetAnimationName supplies the idle and happy names,
 * PlayReceivedProductAnimationAsync runs the happy animation once, waits its length and returns to
 * the looping idle. Awake also reassigns the material's shader.
 */
using Cysharp.Threading.Tasks;
using Spine.Unity;
using System.Threading.Tasks;
using UnityEngine;

namespace deliveryGame
{
    public class Customer : MonoBehaviour
    {
        private SkeletonAnimation m_skeletonAnimation;
        private string m_idleAnimationName;
        private string m_happyAnimationName;

        private void Awake()
        {
            m_skeletonAnimation = GetComponent<SkeletonAnimation>();
            var renderer = GetComponent<MeshRenderer>();
            // Looks up the material's shader by name and reassigns it when found; a Spine/Skeleton
            // shader is replaced by Sprites/Default. The change is made to the shared material, so
            // every renderer using it is affected.
            var shader = Shader.Find(renderer.sharedMaterial.shader.name);
            if (shader != null)
            {
                renderer.sharedMaterial.shader = shader;
            }

            if (shader != null && shader.name.Equals("Spine/Skeleton"))
            {
                renderer.sharedMaterial.shader = Shader.Find("Sprites/Default");
            }
        }

        public async Task PlayReceivedProductAnimationAsync()
        {
            m_skeletonAnimation.state.SetAnimation(0, m_happyAnimationName, false);
            // The duration in seconds becomes whole milliseconds, so 1.25 s waits 1250 ms.
            await UniTask.Delay((int)(m_skeletonAnimation.skeleton.data.FindAnimation(m_happyAnimationName).duration * 1000));
            m_skeletonAnimation.state.SetAnimation(0, m_idleAnimationName, true);

        }
        public void SetAnimationName(string idleAnimName, string happyAnimName)
        {
            m_idleAnimationName = idleAnimName;
            m_happyAnimationName = happyAnimName;
        }

    }
}
