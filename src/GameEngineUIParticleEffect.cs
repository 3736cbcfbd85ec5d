/*
 * Spawns copies of a prefab under a parent, wraps each copy in a particle with a random speed,
 * rotation and gravity, and moves every particle once per frame from Update. A particle destroys
 * its own GameObject when it falls below destroyPositionY or, if destroyOnZeroScale is set, when
 * its scale reaches zero. After that, NeedsDestruction reports true and the effect drops it from
 * its list. In each frame, only the last particle found needing destruction is removed. Others
 * that also need it stay in the list, where Tick does nothing, until a later frame removes them.
 */
using UnityEngine;
using System.Collections;

public class GameEngineUIParticle {
    
    private GameObject gameObject;
    private Vector3 speed;
    private Vector3 rotation;
    private float gravity;
    private float scaleMod;
    private Vector2 scaleChange;
    public bool destroyOnZeroScale=false;

    public float destroyPositionY = -1;

    public GameEngineUIParticle(GameObject go, float minSpeedX, float maxSpeedX, float minSpeedY, float maxSpeedY,
                    float minRotationX, float maxRotationX, float minRotationY, float maxRotationY, float minRotationZ, float maxRotationZ,
                    float minGravity, float maxGravity, float scaleChangeX, float scaleChangeY) {

        gameObject = go;

        // The speed has no z part, so particles move only in x and y.
        speed = new Vector3(Random.Range(minSpeedX, maxSpeedX), Random.Range(minSpeedY, maxSpeedY), 0);
        rotation = new Vector3(Random.Range(minRotationX, maxRotationX), Random.Range(minRotationY, maxRotationY), Random.Range(minRotationZ, maxRotationZ));
        gravity = Random.Range(minGravity, maxGravity);
        scaleChange = new Vector2(scaleChangeX, scaleChangeY);
    }

    public bool NeedsDestruction() {
        return gameObject == null;
    }

    public void Tick() {
        if (gameObject != null) {
            Transform t = gameObject.transform;

            if (t.position.y < destroyPositionY)
            {
                GameObject.Destroy(gameObject);
                gameObject = null;
                return;
            }
            // Multiplying by 60 * deltaTime makes gravity and speed amounts per 1/60 s. At 60 fps,
            // deltaTime is about 1/60, so speed.y changes by exactly gravity each frame.
            speed.y += gravity * 60.0f * Time.deltaTime;
            Vector3 currentPosition = t.position;
            currentPosition += speed * 60.0f * Time.deltaTime;
            t.position = currentPosition;
            // The rotation is applied once per Tick and is not scaled by deltaTime, so spin speed
            // follows the frame rate.
            t.Rotate(rotation);

            Vector3 scale = t.localScale;
            scale.x += scaleChange.x * 60 * Time.deltaTime;
            scale.y += scaleChange.y * 60 * Time.deltaTime;
            if (destroyOnZeroScale)
            {
                // The scale is checked before it is written back, so a particle that would shrink
                // to zero or below is destroyed and never shows that scale.
                if (scale.x <= 0 || scale.y <= 0)
                {
                    GameObject.Destroy(gameObject);
                    gameObject = null;
                    return;
                }
            }
            t.localScale = scale;
        }
    }
}

public class GameEngineUIParticleEffect : MonoBehaviour {
    ArrayList activeParticles;
    public GameObject prefabParticle;
    
	private void Awake()
	{
        activeParticles = new ArrayList();
    }
    private void Update()
    {
        // Holds only one particle, so at most one entry is removed per frame.
        GameEngineUIParticle toRemove = null;
        foreach (GameEngineUIParticle particle in activeParticles) {
            particle.Tick();
            if (particle.NeedsDestruction()) {
                toRemove = particle;
            }
        }

        if (toRemove!=null) {
            // Removal happens after the foreach, because changing the ArrayList during the loop
            // would break the enumeration.
            activeParticles.Remove(toRemove);
        }
    }

    private void createExplodeAndFallDownEffect(int cntParticles, GameObject parent)
    {
        // Speeds are within ±1.5, spin is only about z, within ±10 degrees per frame, and gravity
        // is between -120 and -80. Width shrinks by 2 and height grows by 1 per 1/60 s.
        createCustomEffect(cntParticles, parent, -1.5f, 1.5f, -1.5f, 1.5f, 0f, 0f, 0f, 0f, -10f, 10f, -120.0f, -80.0f, -2.0f, 1.0f);
    }

    private void createCustomEffect(int cntParticles, GameObject parent,
        float minSpeedX, float maxSpeedX, float minSpeedY, float maxSpeedY,
        float minRotationX, float maxRotationX, float minRotationY, float maxRotationY, float minRotationZ, float maxRotationZ,
        float minGravity, float maxGravity,
        float scaleChangeX, float scaleChangeY) {

        if (prefabParticle == null)
        {
            return;
        }
        for (var i = 0; i < cntParticles; i++){
            GameObject particleGO = (GameObject)GameObject.Instantiate(prefabParticle);
            if (particleGO == null) {
                continue;
            }

            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // new parent, instead of keeping its world placement.
            particleGO.transform.SetParent(parent.transform, false);

            // These particles keep destroyOnZeroScale false, so they are removed only by falling
            // below destroyPositionY.
            GameEngineUIParticle particle = new GameEngineUIParticle(particleGO,
                                minSpeedX, maxSpeedX, minSpeedY, maxSpeedY,
                                minRotationX, maxRotationX, minRotationY, maxRotationY, minRotationZ, maxRotationZ,
                                minGravity, maxGravity,
                                scaleChangeX, scaleChangeY);
            activeParticles.Add(particle);
        }
        
    }
}
