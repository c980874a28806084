/*
 * Drives a zombie enemy with a per-frame state machine in Update. While wandering or chasing, a
 * NavMeshAgent paths it to waypoints, which are the children of the WaypointPathfinder object. In
 * the attack states the agent is turned off and the transform is steered directly. Shoot and
 * ShootWhenRun are coroutines, and the shared isAttacking flag keeps Update from starting a new
 * one while one plays. ApplyDamage moves it to DEAD, and Update then does nothing. OnEnable
 * restores the movement, physics and health that death changed, so the same object can be used
 * again.
 */
using UnityEngine;

/// <summary>
/// Awake runs before OnEnable on the first activation, so a new zombie gets both health bonuses: at
/// level 2, +20 here and +40 in OnEnable, +60 in all. A later re-enable starts again from hp0, the
/// health Awake left, and adds the bonus of the level then.
/// </summary>
public class AIZombie : AITerroist
{
    private void Awake()
    {
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        audioSource = GetComponent<AudioSource>();
        // Find and FindGameObjectWithTag return null when nothing matches, and the .transform
        // access would then throw, so both objects must exist in the scene before Awake runs.
        nodeArrayPoints = GameObject.Find("WaypointPathfinder").transform;
        target = GameObject.FindGameObjectWithTag("Player").transform;

        // Layer 5 puts the shoot clip above the locomotion clips. The mixing transform limits it
        // to bone and its children, so Blend can overlay shooting while walk or run keeps playing.
        anim["shoot"].layer = 5;
        anim["shoot"].AddMixingTransform(bone);
        anim.Stop();
        lastPos = target.position;
        state = State.GOTOLASTPOSTARGET;
        timeGoHide = Random.Range(5f, 12f);

        // For example, level 3 adds 30.
        hp += SpawEnemy.level * 10;
        hp0 = hp;
        // hhp is the health that ApplyDamage() reduces; hp only seeds it.
        hhp = hp;

        mTransform = transform;
        sphereCollider = GetComponent<SphereCollider>();
    }

    private void OnEnable()
    {
        // Each re-enable restarts wandering. The int form of Random.Range excludes its maximum, so
        // the child index picked below stays below childCount.
        state = State.GOTOLASTPOSTARGET;

        // pick another target
        targetRandom = nodeArrayPoints.GetChild(Random.Range(0, nodeArrayPoints.transform.childCount)).position;
        hp = hp0 + SpawEnemy.level * 20;
        hhp = hp;

        if (agent != null)
        {
            agent.enabled = true;
			if(agent.isStopped)
				agent.Resume();
            agent.speed = speed;
            agent.SetDestination(targetRandom);

        }

        anim.Play("walk");

        // These undo the drag 5, no-gravity and disabled-collider settings that ApplyDamage
        // applies on death. The sphere collider stays off until the ATTACK state turns it on.
        GetComponent<Rigidbody>().drag = 0.1f;
        GetComponent<Rigidbody>().angularDrag = 0.1f;
        GetComponent<Rigidbody>().useGravity = true;

        sphereCollider.enabled = false;
        GetComponent<CapsuleCollider>().enabled = true;
    }

    protected System.Collections.IEnumerator ShootWhenRun()
    {
        // Unlike Shoot, this casts no ray and sends no damage. It only plays the sound and
        // animation, and it skips the sound if one is already playing.
        isAttacking = true;
        if (!audioSource.isPlaying)
            audioSource.PlayOneShot(fireSound);
        anim.CrossFade("run");
        anim.Blend("shoot", 5);
        yield return new UnityEngine.WaitForSeconds(anim["shoot"].length);
        isAttacking = false;
    }

    protected System.Collections.IEnumerator Shoot()
    {
        isAttacking = true;
        if (fireSound)
            audioSource.PlayOneShot(fireSound);

        anim.Blend("shoot", 5);
        RaycastHit hit;
        // The ray starts 3 units above the pivot and reaches 5 units along forward, against
        // layerMask only. A hit sends 10 damage to target itself, whichever collider was struck.
        if (Physics.Raycast(mTransform.position + new Vector3(0, 3, 0), mTransform.forward, out hit, 5, layerMask))
        {
            GameObject bullet = ObjectPooler.SharedInstance.GetPooledObject("Blood");
            // The pool can return null, and then the blood effect is skipped but the damage is
            // still sent.
            if (bullet != null)
            {
                bullet.SetActive(true);
                bullet.transform.position = hit.point;
                bullet.transform.rotation = Quaternion.identity;
            }

            target.gameObject.SendMessage("ApplyDamage", 10, SendMessageOptions.DontRequireReceiver);
        }
        // animation done
        yield return new UnityEngine.WaitForSeconds(anim.GetComponent<Animation>()["shoot"].length);
        isAttacking = false;
    }



    // return : need to skip continue update
    // true skip
    // false
    protected bool MoveTowards(Vector3 position)
    {
        // Moves the transform itself at speed per second, because the agent is disabled in the
        // attack states.
        Vector3 dir = position - mTransform.position;
        dir.y = 0;
        mTransform.rotation = Quaternion.LookRotation(dir);
        mTransform.eulerAngles = new Vector3(0, mTransform.eulerAngles.y, 0);

        dir = mTransform.forward * speed;
        dir.y = 0;
        mTransform.position += dir * Time.deltaTime;
        anim.CrossFade("run");

        Vector3 moved = mTransform.position - lastPos;
        moved.y = 0;
        // This is stuck detection. At speed 3 and 60 fps the zombie moves 0.05 per frame, which
        // passes the check. When it is blocked the movement drops near 0 and timeCount grows.
        // timeCount is only cleared once it passes 2, so separate short stalls add up.
        if (moved.magnitude < 0.04f)
        {
            timeCount += Time.deltaTime;
            if (timeCount > 2)
            {
                timeCount = 0;
                targetRandom.Set(target.position.x, target.position.y, target.position.z);
                state = State.GOTOTARGET;
                sphereCollider.enabled = false;
                agent.enabled = true; 
                agent.Resume();
                agent.speed = speed;
                agent.SetDestination(targetRandom);
                lastPos.Set(mTransform.position.x, mTransform.position.y, mTransform.position.z);
                return true;
            }
        }

        lastPos.Set(mTransform.position.x, mTransform.position.y, mTransform.position.z);
        return false;
    }

    protected void RotateTowards(Vector3 position)
    {
        anim.CrossFade("run");
        Vector3 dir = position - mTransform.position;
        dir.y = 0;
        // Skipping near-zero directions keeps LookRotation from getting a zero vector. The run
        // clip still plays.
        if (dir.magnitude < 0.1f)
            return;
        mTransform.rotation = Quaternion.LookRotation(dir);
        mTransform.eulerAngles = new Vector3(0, mTransform.eulerAngles.y, 0);
    }

    private void Update()
    {
        // Dead zombies stay frozen here until OnEnable resets state.
        if (state == State.DEAD)
            return;

        if (state == State.ATTACK)
        {
            if (CanSeeTarget())
            {
                // The agent is stopped and disabled so that it does not fight the direct transform
                // movement below.
                sphereCollider.enabled = true;

                if (agent.enabled)
                {
                    agent.Stop(true);
                    agent.enabled = false;
                }

                RaycastHit hit;
                // Snaps to the ground with a ray from 1 unit above the pivot down 6 units, so
                // ground up to 5 units below is found.
                if (Physics.Raycast(mTransform.position + Vector3.up, Vector3.down, out hit, 6))
                {
                    mTransform.position = hit.point;
                }

                lastVisiblePlayerPosition.Set(target.position.x, target.position.y, target.position.z);


                Vector3 fromTarget = mTransform.position - target.position;
                fromTarget.y = 0;
                float dist = fromTarget.magnitude;
                // chay lai gan
                if (dist > dontComeCloserRange)
                {
                    // A true result means the state is now GOTOTARGET with the agent repathing, so
                    // the shooting logic is skipped this frame.
                    if (MoveTowards(target.position))
                        return;
                }
                else
                {
                    RotateTowards(target.position);
                }

                Vector3 forward = mTransform.forward;
                Vector3 toPlayer = lastVisiblePlayerPosition - mTransform.position;
                toPlayer.y = 0;
                float angle = Vector3.Angle(toPlayer, forward);

                if (!isAttacking)
                {
                    // For example, with shootAngle 30, a target 20 degrees off the forward
                    // direction and inside shootRange switches to ATTACKSHOOT. Outside shootRange
                    // it fires while running instead.
                    if (dist < shootRange)
                    {
                        // dich trong tam
                        if (angle < shootAngle)
                        {
                            state = State.ATTACKSHOOT;
                        }
                    }
                    else
                    {
                        // tan cong vua chay vua ban
                        if (angle < shootAngle)
                        {
                            StartCoroutine("ShootWhenRun");
                        }
                    }
                }
            }
            else
            {
                // On losing sight, the agent runs at runSpeed to the last seen position.
                // GOTOLASTPOSTARGET then wanders once it arrives.
                agent.enabled = true;
                agent.speed = runSpeed;
                agent.Resume();

                sphereCollider.enabled = false;
                anim.CrossFade("run");

                state = State.GOTOLASTPOSTARGET;
                targetRandom = lastVisiblePlayerPosition;
                agent.SetDestination(targetRandom);
            }
        }
        else if (state == State.ATTACKSHOOT)
        {
            // timeGoHide counts up from its random 5 to 12 second start for as long as this state
            // lasts.
            timeGoHide += Time.deltaTime;

            // can see
            if (CanSeeTarget())
            {
                lastVisiblePlayerPosition.Set(target.position.x, target.position.y, target.position.z);

                Vector3 forward = mTransform.forward;
                Vector3 toPlayer = lastVisiblePlayerPosition - mTransform.position;
                toPlayer.y = 0;

                // toPlayer was built from the position just copied, so this is the current
                // horizontal distance to target.
                float dist = toPlayer.magnitude;
                // chay lai gan
                if (dist > dontComeCloserRange)
                {
                    if (MoveTowards(target.position))
                        return;
                }

                // The angle is measured before RotateTowards turns the zombie this frame, so a
                // shot waits until the facing is already within shootAngle.
                float angle = Vector3.Angle(toPlayer, forward);

                if (!isAttacking)
                {
                    RotateTowards(lastVisiblePlayerPosition);
                    
                    if (angle < shootAngle)
                    {
                        // Play stops the other clips on the base layer, and Shoot then blends the
                        // shoot clip on layer 5.
                        anim.Play("idle");
                        StartCoroutine("Shoot");
                    }
                }
            }
            else
            {
                // lost chasing
                state = State.GOTOLASTPOSTARGET;

                anim.CrossFade("run");
                targetRandom = lastVisiblePlayerPosition;
				agent.enabled = true;
                agent.Resume();

                sphereCollider.enabled = false;
                agent.speed = runSpeed;
                agent.SetDestination(targetRandom);
            }
        }
        else if (state == State.GOTOLASTPOSTARGET)
        {
            // going to last target
            checkAttackPlayer();
            // This is the horizontal squared distance, with y ignored. A value under 2 means
            // within about 1.41 units. For example, dx 1 and dz 1 give exactly 2, which does not
            // count as arrived yet.
            float sqrDistance = (targetRandom.x - mTransform.position.x) * (targetRandom.x - mTransform.position.x) + (targetRandom.z - mTransform.position.z) * (targetRandom.z - mTransform.position.z);
            if (sqrDistance < 2)
            {
                targetRandom = nodeArrayPoints.GetChild(Random.Range(0, nodeArrayPoints.transform.childCount)).position;
                agent.SetDestination(targetRandom);
                anim.CrossFade("walk");
                agent.speed = speed;

                sphereCollider.enabled = false;
            }
        }
        else if (state == State.GOTOTARGET)
        {
            float sqrDistance = (targetRandom.x - mTransform.position.x) * (targetRandom.x - mTransform.position.x) + (targetRandom.z - mTransform.position.z) * (targetRandom.z - mTransform.position.z);
            if (sqrDistance < 2)
            {
                state = State.GOTOLASTPOSTARGET;
                return;
            }

            // Stuck detection here uses the agent's own movement, with the same 0.04 per frame and
            // 2 second rules as MoveTowards.
            Vector3 moved = mTransform.position - lastPos;
            moved.y = 0;
            if (moved.magnitude < 0.04f)
            {
                timeCount += Time.deltaTime;
                if (timeCount > 2)
                {
                    timeCount = 0;
                    // This is the nearest waypoint by full 3D squared distance. The start value
                    // 200000 means waypoints farther than about 447 units are never chosen. The
                    // state stays GOTOTARGET until the waypoint is reached.
                    float nearestDistanceSqr = 200000;

                    for (int i = 0; i < nodeArrayPoints.childCount; i++)
                    {
                        Vector3 directionToTarget = mTransform.position - nodeArrayPoints.GetChild(i).position;

                        if (directionToTarget.sqrMagnitude < nearestDistanceSqr)
                        {
                            nearestDistanceSqr = directionToTarget.sqrMagnitude;
                            targetRandom = nodeArrayPoints.GetChild(i).position;
                        }

                    }
                    agent.SetDestination(targetRandom);
                }
            }

            lastPos.Set(mTransform.position.x, mTransform.position.y, mTransform.position.z);
        }
    }

    private void ApplyDamage(int dam)
    {
        // The guard ignores damage after death, so the death sequence and the score run once per
        // life.
        if (hhp <= 0)
            return;
        hhp -= dam;
        if (hhp <= 0)
        {
            // For example, hhp 30 hit by 50 gives -20, which is clamped to 0.
            hhp = 0;

            audioSource.Stop();
            audioSource.PlayOneShot(soundDie);

            state = State.DEAD;
			// Stop requires an active agent, and the agent is disabled in the attack states.
			if(agent.enabled)
				agent.Stop();
            GetComponent<Rigidbody>().drag = 5;
            GetComponent<Rigidbody>().angularDrag = 5;
            GetComponent<Rigidbody>().useGravity = false;

            sphereCollider.enabled = false;
            GetComponent<CapsuleCollider>().enabled = false;

            // The int Random.Range(1, 4) yields 1, 2 or 3, so one of dead1, dead2 or dead3 plays.
            anim.GetComponent<Animation>().Play("dead" + Random.Range(1, 4), PlayMode.StopAll);
            SpawEnemy.ins.addScore(100);
            // The object stays visible for 5 seconds of the death animation before disableObject
            // runs.
            Invoke("disableObject", 5);
        }
    }
}
