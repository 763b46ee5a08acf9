using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/*
 * This class represents the snake and all the player's interactions with it.
 * 
 * It's composed of a series of SnakeSegment objects.
 * 
 * Its base movement follows a series of discrete 
 * steps based on a timer.
 */



public class Snake : MonoBehaviour
{


    [SerializeField]
    public SnakeSegment m_headTemplate;

    [SerializeField]
    public SnakeSegment m_bodyTemplate;

    [SerializeField]
    public Bullet m_bulletTemplate;

    // this is a list of all the segments that make up the body of our snake.
    private List<SnakeSegment> m_segments = new List<SnakeSegment>();

    private SnakeDir m_dir = SnakeDir.Right;

    // our timer for movement.
    private float m_moveTimer;

    private bool m_alive = true;

    // these are variables used for the player controls.
    private float m_stepDuration = 0.25f;
    private float m_initialStepDuration;

    private Vector3 m_gunAimPoint = Vector3.zero;

    private bool m_consumedInputThisTick;

    private int m_growCount;

    private int m_requestGrow;

    private Transform m_aimingCursor;

    private float m_gunCooldown = 0;

    private float m_currentTimePerShot = 0.1f;

    private Camera m_raycastCamera;

    public string m_weaponAudio = string.Empty;

    private float m_speedMultiplier = 1.0f;

    Queue<int> m_inputQueue = new Queue<int>();

    void Awake()
    {
    }

    /// <summary>
    /// Called once we're told to start the level.
    /// </summary>
    public void Init(int x, int y, int dir, Transform aimingCursor)
    {
        Spawn(x, y, dir);
        gameObject.SetActive(true);
        //We initially disable these templates so that they don't appear when
        //our level starts. They're there as templates to copy later.
        m_headTemplate.gameObject.SetActive(false);
        m_bodyTemplate.gameObject.SetActive(false);
        m_bulletTemplate.gameObject.SetActive(false);

        m_alive = true;

        m_raycastCamera = GameManager.Instance.m_GameCamera.GetComponent<Camera>();

        m_gunAimPoint = GameManager.Instance.m_Arena.GetCentrePos();

        m_aimingCursor = aimingCursor;

        // This captures the step duration once. Later speeds are always computed from this base,
        // not from the current step.
        m_initialStepDuration = m_stepDuration;

        m_speedMultiplier = 1.0f;

    }

    void HandleControls()
    {
        // Always check key presses:
        if (Input.GetKeyDown(KeyCode.Z))
        {
            // Z and A queue a left turn (-1). X and D queue a right turn (+1). Every press is
            // kept, even if it arrives between steps.
            m_inputQueue.Enqueue(-1);
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            m_inputQueue.Enqueue(1);
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            m_inputQueue.Enqueue(-1);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            m_inputQueue.Enqueue(1);
        }


        // handle one queued turn input per tick
        if (m_consumedInputThisTick == false)
        {
            if (m_inputQueue.Count > 0)
            {
                int LRinput = m_inputQueue.Dequeue();
                int newDirection = (int)m_dir;
                // if there is "vert" input, we swap it.
                if (LRinput >= 4)
                {
                    { if (LRinput == 4 && m_dir == SnakeDir.Left) { LRinput = 1; } } // vert left while moving left, go down
                    { if (LRinput == 4 && m_dir == SnakeDir.Right) { LRinput = -1; } } // vert left while moving right, go up
                    { if (LRinput == 5 && m_dir == SnakeDir.Up) { LRinput = -1; } } //vert right while moving up, turn left 
                    { if (LRinput == 5 && m_dir == SnakeDir.Down) { LRinput = 1; } } //vert right while moving down, turn right 
                    { if (LRinput == 6 && m_dir == SnakeDir.Left) { LRinput = -1; } } //vert back while moving left, go up 
                    { if (LRinput == 6 && m_dir == SnakeDir.Right) { LRinput = 1; } } //vert back while moving right, go down 
                    { if (LRinput == 7 && m_dir == SnakeDir.Up) { LRinput = 1; } } //vert front while moving up, go down
                    { if (LRinput == 7 && m_dir == SnakeDir.Down) { LRinput = -1; } } //vert front while moving down, go up

                    // if there was "vert" input and the direction was correct, cancel it. (no left/right input)
                    if (LRinput >= 4)                                   //(if there is still "vert" input/if it is still a "vert input")
                    {
                        // A "vert" value that matched none of the cases above becomes 0, so the
                        // direction stays the same.
                        LRinput = 0;
                    }
                }

                // L/R direction
                if (LRinput < 0)
                {
                    // Directions are treated as the values 1 to 4. A left turn counts upward and
                    // wraps from 4 back to 1.
                    newDirection++;
                    if (newDirection > 4)
                    {
                        newDirection = 1;           //Go from left to right for a new direction
                    }
                }

                if (LRinput > 0)
                {
                    // A right turn counts downward and wraps from 1 back to 4.
                    newDirection--;
                    if (newDirection < 1)
                    {
                        newDirection = 4;           //Go from right to left for a new direction
                    }
                }

                m_dir = (SnakeDir)newDirection;
                m_consumedInputThisTick = true;         //This stops us from doing lots of inputs in 1 turn
            }

        }

        // raycast to where the mouse position is, onto a plane in the ground.

        Plane aimPlane = new Plane(Vector3.up, Vector3.zero);

        Ray ray = m_raycastCamera.ScreenPointToRay(Input.mousePosition);

        float hitDistance = 0;

        // The raycast fails when the ray doesn't point down at the ground plane. In that case the
        // last aim point is kept, which starts as the arena centre.
        if (aimPlane.Raycast(ray, out hitDistance))
        {
            m_gunAimPoint = ray.origin + ray.direction * hitDistance;
        }


        m_segments[0].SetGunTarget(m_gunAimPoint);

        // The gun target was already set from the ground hit. This height is used by the cursor
        // and by Fire's aim direction.
        m_gunAimPoint.y = 0.25f;

        m_aimingCursor.position = m_gunAimPoint;

        //keep count of the gun cooldown timer
        if (m_gunCooldown > 0)
        {
            // The cooldown is only counted down while it is positive. After a shot, a small
            // negative remainder survives into the next cooldown.
            m_gunCooldown -= Time.deltaTime;
        }

        //fire the gun if the player clicks the mouse.
        if ((m_gunCooldown <= 0) && (Input.GetMouseButton(0)))
        {
            Fire();
            // Adding the cooldown rather than setting it carries over any overshoot. Holding the
            // button fires about once every 0.1s.
            m_gunCooldown += m_currentTimePerShot;
        }
    }

    void Fire()
    {
        // instantiate a new bullet from the snake's head. we fire
        // our bullets at the point in space that the player aimed at, which we know
        // to be m_gunAimPoint.

        Bullet newBullet = GameManager.Instance.Spawn(m_bulletTemplate.gameObject).GetComponent<Bullet>();

        Vector3 headPosition = m_segments[0].transform.position;

        Vector3 gunAimDirection = (m_gunAimPoint - headPosition).normalized;

        // Play our muzzle flash.

        ParticleSystem muzzleFlash = m_segments[0].m_muzzleFlash;
        if (muzzleFlash != null)
        {
            muzzleFlash.Play();
        }

        // rotate our aimDirection by a random number of degrees
        // between -2.5deg and 2.5deg. that'll make it inaccurate.

        Quaternion inaccuracy = Quaternion.Euler(0.0f, UnityEngine.Random.Range(-2.5f, 2.5f), 0.0f);

        gunAimDirection = inaccuracy * gunAimDirection;


        newBullet.Init(headPosition, gunAimDirection);
        newBullet.gameObject.SetActive(true);

        AudioController.Instance.Play(m_weaponAudio, newBullet.gameObject.transform);
    }



    // Update is called once per frame
    void Update()
    {
        //Stop doing stuff if the player is dead.

        if (!m_alive)
        {
            // While the snake is dead, the cursor is hidden every frame and no input or movement
            // is processed.
            m_aimingCursor.gameObject.SetActive(false);
            return;
        }

        m_speedMultiplier = GameManager.Instance.SnakeSpeedMultiplier;

        HandleControls();

        if (m_requestGrow > 0)
        {
            // Requests from Grow are collected here and then spent one segment per step.
            m_growCount += m_requestGrow;
            m_requestGrow = 0;
        }

        m_moveTimer += Time.deltaTime;
        // Each pass is one grid step. A long frame can run several steps, and each one adds 5
        // score, so a 0.6s frame at a step of 0.25s moves the snake two steps.
        while (m_moveTimer >= m_stepDuration)
        {
            // Add a set amount of score for moving
            GameManager.Instance.AddScore(5, Vector3.zero);

            if (m_growCount > 0)
            {
                // When we move while m_growCount is greater than zero,
                // a new body part gets added behind the current tail.
                SnakeSegment tail = m_segments[m_segments.Count - 1];
                SnakeSegment part = GameManager.Instance.Spawn(m_bodyTemplate.gameObject).GetComponent<SnakeSegment>();

                // The new part is linked to the current tail before this step's Advance, so it
                // follows from the tail's position.
                part.Init(this, tail);


                part.gameObject.SetActive(true);
                m_segments.Add(part);

                m_growCount -= 1;
            }

            // Snake has moved one step so moveTimer resets.
            m_moveTimer -= m_stepDuration;

            // for all SnakeSegment classes, call their movement Advance method. 
            // (Advance means 'to move forward') Look at the Advance method in SnakeSegment class
            foreach (SnakeSegment segment in m_segments)
            {
                segment.Advance();
            }

            // by adjusting m_stepDuration with the game's speed multiplier,
            // we adjust how quickly our movement takes place.

            m_stepDuration = m_initialStepDuration / m_speedMultiplier;
            // Only a completed step frees the next queued turn. Several quick key presses wait in
            // the queue and are applied one per step.
            m_consumedInputThisTick = false;
        }

        // For each SnakeSegment re-position where it should be,
        // which might be in between the grid squares if we are mid-move.
        float amountMoved = m_moveTimer / m_stepDuration;
        foreach (SnakeSegment segment in m_segments)
        {
            segment.Reposition(amountMoved);
        }
    }



    //****************FUNCTIONS *******************

    public void Kill()
    {
        // The guard makes the game-over sequence and the death timers run only once.
        if (m_alive)
        {
            GameManager.Instance.PlayGameOverSequence();
            m_alive = false;
            int i = 0;
            foreach (SnakeSegment segment in m_segments)
            {
                // Segments die one after another from the head. With 4 segments, the tail's delay
                // is 3 × 0.075 = 0.225s.
                segment.SetDeathTimer(i * 0.075f);
                i++;
            }
        }

        // This sound plays on every call to Kill, including calls made after the snake is already
        // dead.
        AudioController.Instance.Play("GameOver", null);
    }


    // Start a new game at the provided coordinates.
    void Spawn(int x, int y, int dir)
    {
        m_dir = SnakeDir.Right;
        // The snake starts with 4 segments. The head is at x and the body extends leftward, so the
        // tail is at x-3.
        int length = 4;
        SnakeSegment Neck = null;

        // build the snake by instantiating segments one at a time
        for (int i = 0; i < length; i++)
        {
            // Only the first segment uses the head template. Index 0 of m_segments is always the
            // head.
            SnakeSegment part = GameManager.Instance.Spawn(i == 0 ? m_headTemplate.gameObject : m_bodyTemplate.gameObject).GetComponent<SnakeSegment>();
            part.Init(this, Neck, x - i, y, m_dir);

            part.gameObject.SetActive(true);
            m_segments.Add(part);
            // Each segment is given the one in front of it, and the head gets null.
            Neck = part;
        }
    }

    // Grow the snake to a new size.
    public void Grow(int growAmount)
    {
        // Each unit of growth scores 125, so Grow(2) adds 250 at the head's position.
        GameManager.Instance.AddScore(growAmount * 125, m_segments[0].transform.position);
        m_requestGrow += growAmount;
        AudioController.Instance.Play("Grow", null);
    }

    public SnakeDir Direction
    {
        get { return m_dir; }
    }

    public bool IsAlive
    {
        get { return m_alive; }
    }

    // return length of snake.
    public int Length
    {
        get { return m_segments.Count; }
    }

    // return head of snake. nb. the head
    // is the first element
    public Transform GetHead()
    {
        // This assumes the snake has been spawned, since the list is empty before Init.
        return m_segments[0].transform;
    }

}
