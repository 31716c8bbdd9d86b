/*
 * Controls an enemy ship that runs only on the master client; other clients disable its Seeker and
 * this component. It patrols to random points inside the patrol rectangle. Once an EnemyTarget
 * comes within range, it re-paths to the closest target and fires when close. Below half health it
 * flees to healingLocation and heals fully on arrival. Shots go out through an RPC, so every
 * client spawns its own bullet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using Photon.Pun;
using System.Linq;

public class EnemyAI : MonoBehaviour
{
    [SerializeField]
    private float speed = 100f;
    [SerializeField]
    private float turnSpeed = 5f;
    [SerializeField]
    private float nextWaypointDistance = 3f;
    [SerializeField]
    private int maxHitpoints = 10;
    [SerializeField]
    private int minHitpoints = 4;
    [SerializeField]
    private float distanceToShoot = 2f;
    [SerializeField]
    private float bulletForce = 10f;
    [SerializeField]
    private bool doesShoot = true;
    [SerializeField]
    private float distanceUntilAgressive = 30f;
    [SerializeField]
    private int moneysToDrop = 3;
    [SerializeField]
    private float pathUpdateInterval = 2f;
    [SerializeField]
    private float moveInterval = 0.5f;
    [SerializeField]
    private float shootInterval = 1f;
    private int hitPoints;
    [SerializeField]
    private Vector2 patrolCorner1;
    [SerializeField]
    private Vector2 patrolCorner2;
    private bool attackMode;
    private bool isRunningAway;
    private Transform healingLocation;
    private bool isGuard;
    private int maxInstanceHitPoints = 5;

    //Objetcs
    private Rigidbody2D rb;
    private PhotonView view;
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private GameObject moneyObject;
    [SerializeField]
    private GameObject explodeFx;
    private Transform target;
    private Path path;
    private int currentWaypoint;
    private Seeker seeker;
    private Vector2 direction;
    private List<EnemyTarget> enemyTargets = new List<EnemyTarget>();

    // Start is called before the first frame update
    void Start()
    {
		view = GetComponent<PhotonView>();
		if (PhotonNetwork.IsMasterClient)
        {

            // The integer Random.Range excludes the maximum, so the defaults 4 and 10 give 4 to 9
            // hit points.
            hitPoints = Mathf.RoundToInt(Random.Range(minHitpoints, maxHitpoints));
            maxInstanceHitPoints = hitPoints; //Need somewhere to store the hp before chanegs
            rb = GetComponent<Rigidbody2D>();
            seeker = GetComponent<Seeker>();
            // Path updates and movement start at once. Shooting waits 5 seconds.
            InvokeRepeating("UpdatePath", 0f, pathUpdateInterval);
            InvokeRepeating("MoveTowardNextWaypoint", 0f, moveInterval);

            if (doesShoot)
            {
                InvokeRepeating("Shootin", 5f, shootInterval);
            }
            // Needs rb and seeker, which are assigned just above.
            StartNewPatrolPath();

            StartCoroutine("CheckIfBecomeAgressive");
        }
        else
        {
            // On other clients none of the invokes or coroutines were started, so only the master
            // client moves and shoots this enemy.
            GetComponent<Seeker>().enabled = false;
            gameObject.GetComponent<EnemyAI>().enabled = false;
        }
    }

    /// <summary>
    /// Guards are not counted by EnemySpawner, so their death does not call EnemyDestroyed.
    /// </summary>
    public void GetIsGuard(bool guardOrNot)
    {
        isGuard = guardOrNot;
    }

    [PunRPC]
    private void SpawnFx()
    {
        Destroy(Instantiate(explodeFx, transform.position, explodeFx.transform.rotation), 3f);
    }
    /// <summary>
    /// Must be set before the enemy can flee, because the flee branch paths to
    /// healingLocation.position.
    /// </summary>
    public void GetHealingLocation(Transform location)
    {
        healingLocation = location;
    }
    // A saw cut or a second bullet in the frame of the enemy's destroy is not counted.
    public void HitWithSaw()
    {
        if (hitPoints > 0)
        {
            hitPoints -= 1;
            CheckForDieOrRun();
        }
    }

    public void ShotWithBullet(int damage)
    {
        // Enemies spawned as room objects are owned by the master client, the only place where
        // this check passes.
        if (view.IsMine && hitPoints > 0)
        {
            hitPoints -= damage;
            CheckForDieOrRun();
        }
    }

    void CheckForDieOrRun()
    {
        if (hitPoints < 1)
        {
            view.RPC("SpawnFx", RpcTarget.All);

            // Only the master client spawns money, so each death drops moneysToDrop pickups once.
            if (PhotonNetwork.IsMasterClient)
            {
                for (int i = 0; i < moneysToDrop; i++)
                {
                    PhotonNetwork.Instantiate(moneyObject.name, transform.position, Quaternion.identity);
                }
            }

            if (!isGuard)
            {
                FindObjectOfType<EnemySpawner>().EnemyDestroyed();
            }
            if (view.IsMine)
            {
                PhotonNetwork.Destroy(this.gameObject);
            }
        }
        else if (hitPoints < maxInstanceHitPoints / 2)
        {
            // Integer division: a full value of 9 gives 4, so fleeing starts at 3 hit points.
            // Every further hit below that requests the path to healingLocation again.
            isRunningAway = true;
            attackMode = false;
            Debug.Log("RUN AWAY");
            seeker.StartPath(rb.position, healingLocation.position, OnPathComplete);
        }
    }

    public void BecomeAgressive()
    {
        // EnemyRadio calls this right after spawning a guard. If no EnemyTarget exists, target
        // stays null.
        attackMode = true;
        FindTarget();
    }

    private void Shootin()
    {
        if (attackMode && Vector2.Distance(transform.position, target.transform.position) < distanceToShoot)
        {
            // Aims along the current movement direction, not straight at the target.
            view.RPC("FireBulletRPC", RpcTarget.All, direction, bulletForce);
            // Only an enemy at full health notifies its target, which forwards the shot to a
            // PlayerController if it has one.
            if (hitPoints == maxInstanceHitPoints)
            {
                target.gameObject.GetComponent<EnemyTarget>().CheckIfGetData();
            }
        }

    }

    [PunRPC]
    void FireBulletRPC(Vector2 direction, float bulletForce)
    {
        // A local, non-networked bullet, so each client simulates its own copy.
        GameObject bulletClone = Instantiate(bullet, transform.position, Quaternion.identity);
        bulletClone.GetComponent<Rigidbody2D>().AddForce(direction * bulletForce);
        bulletClone.GetComponent<Bullet>().SetDamage(1);
    }

    IEnumerator CheckIfBecomeAgressive()
    {
        // Re-checks every 5 seconds by restarting itself. It stops for good once it turns
        // aggressive, or when no EnemyTarget exists.
        Transform closestEnemyToCheck = FindClosestEnemy();
        if (closestEnemyToCheck != null)
        {
            if (Vector3.Distance(closestEnemyToCheck.position, transform.position) < distanceUntilAgressive)
            {
                BecomeAgressive();
            }
            else
            {
                yield return new WaitForSeconds(5f);
                StartCoroutine("CheckIfBecomeAgressive");
            }
        }
    }

    private void StartNewPatrolPath()
    {
        // Picks a random point inside the rectangle spanned by the two corners, with z set to 0.
        Vector3 corner2Override = new Vector3(0, 0, 0);
        corner2Override.x = Random.Range(patrolCorner1.x, patrolCorner2.x);
        corner2Override.y = Random.Range(patrolCorner1.y, patrolCorner2.y);

        seeker.StartPath(rb.position, corner2Override, OnPathComplete);
    }

    private void UpdatePath()
    {
        // Re-paths only after the previous request is done, so requests never pile up.
        if (attackMode && seeker.IsDone())
        {
            FindTarget();
            seeker.StartPath(rb.position, target.position, OnPathComplete);
        }
    }
    private void FindTarget()
    {
        if (attackMode)
        {
            target = FindClosestEnemy();
        }
    }
    private Transform FindClosestEnemy()
    {
        UpdateTargetList();
        if (enemyTargets.Count > 0)
        {
            GameObject tMin = null;
            // Targets farther than this starting distance are never chosen.
            float minDist = 999999;
            for (int i = 0; i < enemyTargets.Count; i++)
            {
                if (Vector2.Distance(enemyTargets[i].gameObject.transform.position, transform.position) < minDist)
                {
                    minDist = Vector2.Distance(enemyTargets[i].gameObject.transform.position, transform.position);
                    tMin = enemyTargets[i].gameObject;
                }
            }

            return tMin.transform;
        }
        return null;
    }

    void UpdateTargetList()
    {
        // When no EnemyTarget exists, the list keeps its previous contents.
        if (FindObjectOfType<EnemyTarget>() != null)
        {
            enemyTargets = FindObjectsOfType<EnemyTarget>().ToList();
        }
    }
    void OnPathComplete(Path p)
    {
        // A failed path is ignored, and the enemy keeps following the old one.
        if (!p.error)
        {
            path = p;
            currentWaypoint = 0;
        }
    }



    private void MoveTowardNextWaypoint()
    {
        // Nothing moves until the first path arrives.
        if (path == null)
        {
            return;
        }
        // Stored in a field because Shootin aims with it too.
        direction = ((Vector2)path.vectorPath[currentWaypoint] - rb.position).normalized;

        // Adding 270 degrees turns the local up axis onto direction. For example, direction (1, 0)
        // gives 270 degrees, which rotates up to point along +x.
        Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 270f, Vector3.forward);
        // Quaternion.Slerp clamps t to 0 to 1, so turnSpeed 5 sets the rotation outright.
        transform.rotation = Quaternion.Slerp(transform.rotation, toRotation, turnSpeed);

        Vector2 force = direction * speed;

        rb.AddForce(force);

        float waypointDistance = Vector2.Distance(rb.position, path.vectorPath[currentWaypoint]);
        //if reached waypoint, check to see if has another one, if so move on to it, other wise end path and find another one

        if (waypointDistance < nextWaypointDistance)
        {
            if (currentWaypoint < path.vectorPath.Count - 1)
            {
                currentWaypoint++;
            }
            else
            {
                if (isRunningAway)
                {
                    // Arriving at the end of the flee path restores full health and returns the
                    // enemy to patrolling.
                    hitPoints = maxInstanceHitPoints;
                    isRunningAway = false;
                    attackMode = false;
                    StartNewPatrolPath();
                }
                else if (attackMode)
                {
                    //Stay here and destroy target
                }
                else
                {
                    //find another waypoint
                    StartNewPatrolPath();
                }

            }
        }
    }
}
