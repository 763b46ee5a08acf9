/*
 * Drives a follow camera for one target transform, blending three tunable parameter sets (game,
 * intro, death) by two timers each frame. From the blended set it picks a look-at point between
 * the arena centre and the target. It then offsets the camera from that point along a smoothed
 * heading and upward by Dist and Angle. Init must run before the first Update, since Update reads
 * the target transform. Init also raises a cut flag so the first frame snaps into place instead of
 * easing.
 */
using System;

using UnityEngine;

public class GameCamera : MonoBehaviour {

    public GameCamera.CamParams m_paramsGame;
    public GameCamera.CamParams m_paramsIntro;
    public GameCamera.CamParams m_paramsDeath;

    private GameCamera.CamParams m_params = new GameCamera.CamParams();
    private Transform m_targetObj;
    private Arena m_arena;
    private Vector3 m_arenaCentre;
    private bool m_cut;

    private Vector3 m_target;
    private Vector3 m_pos;
    private Vector3 m_dir;

    private float m_introTimer;
    private float m_deathTimer;

    [Serializable]
    public class CamParams {
        public float Dist;

        public float Angle;

        public float PlayerLerp;

        public float TargetOfsZ;

        /// <summary>
        /// Writes the blend into this instance; a or b may be this same object, as Update does,
        /// because each field of a is read before that field is overwritten.
        /// </summary>
        public void Lerp(GameCamera.CamParams a, GameCamera.CamParams b, float t) {
            this.Dist = Mathf.Lerp(a.Dist, b.Dist, t);
            this.Angle = Mathf.Lerp(a.Angle, b.Angle, t);
            this.PlayerLerp = Mathf.Lerp(a.PlayerLerp, b.PlayerLerp, t);
            this.TargetOfsZ = Mathf.Lerp(a.TargetOfsZ, b.TargetOfsZ, t);
        }
    }

    public void Init(Transform target) {
        this.m_targetObj = target;
        this.m_arena = GameManager.Instance.m_Arena;
        this.m_arenaCentre = this.m_arena.GetCentrePos();
        this.m_cut = true;

        // With 2.5 s on the timer, the intro set holds fully for the first 0.5 s, then hands over
        // to the game set across the next 2 s.
        this.m_introTimer = 2.5f;
    }

    private void Update() {

        // The death timer only counts while the player is dead, is capped at 1, and is never reset
        // here.
        this.m_introTimer = Mathf.Max(0f, this.m_introTimer - Time.deltaTime);
        if(!GameManager.Instance.IsPlayerAlive)
            this.m_deathTimer = Mathf.Min(1f, this.m_deathTimer + Time.deltaTime);

        // The intro weight is 1 while the intro timer is 2 or more, falling to 0 as it runs out.
        // At 1.0 seconds left it is 0.5.
        float introLerp = Mathf.Clamp01(this.m_introTimer / 2f);
        // The death weight rises from 0 to 1 over the first second after the player dies.
        float deathLerp = Mathf.Clamp01(this.m_deathTimer);

        // calc
        this.m_params.Lerp(this.m_paramsGame, this.m_paramsIntro, introLerp);
        // The first blend's result is fed back in as the start value, so the death set overrides
        // the intro/game mix: at deathLerp 1 only the death values remain.
        this.m_params.Lerp(this.m_params, this.m_paramsDeath, deathLerp);

        Vector3 dirTarget = this.m_targetObj.forward;
        if (this.m_cut) {
            this.m_dir = dirTarget;
        } else if(!Input.GetMouseButton(0)) {
            Quaternion a = Quaternion.LookRotation(this.m_dir);
            Quaternion b = Quaternion.LookRotation(dirTarget);
            // Eases the heading toward the target's forward by a fraction of deltaTime*2.5 per
            // frame (about 0.042 at 60 fps), then rotates Vector3.forward to get the new direction
            // back.
            this.m_dir = Quaternion.Lerp(a, b, Time.deltaTime * 2.5f) * Vector3.forward;
        }

        // PlayerLerp 0 aims at the arena centre, 1 at the target, 0.5 halfway between.
        Vector3 target = Vector3.Lerp(this.m_arenaCentre, this.m_targetObj.position, this.m_params.PlayerLerp);
        target += this.m_dir * this.m_params.TargetOfsZ;

        // Angle is an elevation in degrees: at 30 the offset is 0.866 along the heading and 0.5
        // upward, before scaling by Dist.
        float rad = this.m_params.Angle * Mathf.Deg2Rad;
        Vector3 ofs = this.m_dir * Mathf.Cos(rad);
        ofs.y += Mathf.Sin(rad);

        Vector3 pos = target + this.m_params.Dist * ofs;

        // On a cut both values snap; afterwards the look-at point eases at 20*deltaTime and the
        // position at 8*deltaTime, so the aim catches up faster than the camera moves.
        if (this.m_cut) {
            this.m_target = target;
            this.m_pos = pos;
            this.m_cut = false;
        } else {
            this.m_target = Vector3.Lerp(this.m_target, target, Time.deltaTime * 20f);
            this.m_pos = Vector3.Lerp(this.m_pos, pos, Time.deltaTime * 8f);
        }

        base.transform.position = this.m_pos;
        // Aims at the smoothed look-at point, not the raw one computed this frame.
        base.transform.LookAt(this.m_target);
    }
}
