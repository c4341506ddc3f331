/*
 * Provides a press-and-hold delete for the ship currently selected in the garage list. Holding the
 * button drives the ForceController's fake power, and the ship shakes harder as the power rises.
 * When the power reaches 1, DeleteShip runs. DeleteShip breaks a copy of the ship into physics
 * bricks that are pushed off screen, hides the original and scrolls to a neighbouring ship. After
 * 1.5 seconds it removes the specification through the garage delete HUD, and after 3 seconds it
 * restores the arrows and the glow. Glow is only allowed on the ship currently shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreLinq;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using System.Linq;

public class GarageForceDelete : MonoBehaviour
{
    public GarageHUD m_garageHUD;
    public Transform m_shakeTransform;
    public ForceController m_forceController;
    public Button m_forceDeleteButton;
    public Transform m_shipContainer;
    public SnapScrollList m_shipList;

    public readonly BoolReactiveProperty DeleteShipAllowed = new BoolReactiveProperty(true);

    // Use this for initialization
    void Start ()
	{
	    // The control is active only if more than one ship exists when the scene starts.
	    var canDelete = GameStateManager.instance.specificationsManager.userModelSpecifications.Count > 1;
        gameObject.SetActive(canDelete);
        StartReactive();
	}

    protected virtual void StartReactive()
    {
        // On press, the fake force originates at the button's centre in world space, with a small
        // starting power.
        LeakTrackingRx.Track(m_forceDeleteButton.OnPointerDownAsObservable().Select(x => (Vector2)m_forceDeleteButton.transform.TransformPoint(((RectTransform)m_forceDeleteButton.transform).rect.center))).Subscribe(x =>
        {
            m_forceController.FakeForcePosition.Value = x;
            m_forceController.fakePower.Value = 0.01f;
        }).AddTo(this);
        
        // The force stays active only while the button is held, deleting is allowed, and the power
        // has not yet reached 1; the third stream emits false the moment it does.
        LeakTrackingRx.Track(Observable.CombineLatest(
            Observable.Merge(
                m_forceDeleteButton.OnPointerDownAsObservable().Select(x => true),
                m_forceDeleteButton.OnPointerUpAsObservable().Select(x => false),
                m_forceController.fakePower.Select(power => power >= 1).DistinctUntilChanged().Where(complete => complete).Select(x => false)
            ),
            DeleteShipAllowed.AsObservable(),
            (l, r) => l && r
        )).Subscribe(x =>
        {
            m_forceController.FakeForceActive.Value = x;
        }).AddTo(this);
        // DistinctUntilChanged with Where fires once per crossing of 1, so the power must drop
        // below 1 before another delete can trigger.
        LeakTrackingRx.Track(m_forceController.fakePower.Select(power => power >= 1).DistinctUntilChanged().Where(x => x)).Subscribe(x =>
        {
            DeleteShip();
        }).AddTo(this);

        var shipShakePower = 0.015f;
        // The shake grows with power squared: at power 0.5 the amplitude is 0.25 × 0.015 = 0.00375
        // times the noise value.
        LeakTrackingRx.Track(m_forceController.fakePower
            .Select(x => x*x)
            .Select(x => x * shipShakePower * SineFakeSmoothNoise.SineFakeSmoothNoise3d(Time.time * 12 + 7.5f * x, 12345))
            .DistinctUntilChanged())
            .Subscribe(position =>
            {
                m_shakeTransform.localPosition = position;
            }).AddTo(this);
        
        
        // The glow is refreshed only after the selected index has stayed the same for one second.
        LeakTrackingRx.Track(m_shipList.CurrentItemIndex.DistinctUntilChanged().Throttle(TimeSpan.FromSeconds(1))).Subscribe(x =>
        {
            RefreshGlow();
        }).AddTo(this);
    }

    public void DeleteShip()
    {
        m_forceDeleteButton.animator.SetTrigger("Pressed");
        var targetIndex = m_shipList.CurrentItemIndex.Value;
        // Skip(targetIndex + 1) passes over the container's first child, so ship n is child n + 1;
        // RefreshGlow uses the same offset.
        var target = m_shipContainer.Cast<Transform>().Skip(targetIndex+1).Take(1).Select(x => x.gameObject).FirstOrDefault();
        
        //Remove the shield
        target.GetComponentsInChildren<ModelSegmentGlow>().ForEach(x =>
        {
            x.Glow = 0;
            Destroy(x);
        });
        Destroy(target.GetComponentInChildren<ModelSegmentGlowTracker>());
        
        var clone = Instantiate(target, target.transform.position, target.transform.rotation);
        
        // This sets gravity for the whole physics scene, not only for these bricks.
        Physics.gravity = Vector3.down * 2;
        
        // Each renderer becomes a brick with a box collider, a rigidbody and an explosion push
        // from just below the clone's centre. Its ConstantForce is kept so the pull can be steered
        // every frame.
        var constantForces = clone.GetComponentsInChildren<MeshRenderer>().Select(renderer =>
        {
            var col = renderer.gameObject.AddComponent<BoxCollider>();
            var rigidBody = col.gameObject.AddComponent<Rigidbody>();
            rigidBody.AddExplosionForce(40, clone.transform.position + Vector3.down*0.025f, 50);
            return col.gameObject.AddComponent<ConstantForce>();
        }).ToArray();

        var startTime = Time.time;
        var planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        LeakTrackingRx.Track(constantForces.ToObservable().SelectMany(force =>
        {
            var collider = force.GetComponent<Collider>();
            return Observable.EveryUpdate().Do(x =>
            {
                // The pull ramps quadratically to 20 over 5 seconds (2.5 seconds gives 5). It
                // points horizontally away from the centre, with z clamped to 0 or below.
                var power = 20f * Mathf.Pow(Mathf.Clamp01((Time.time - startTime) / 5), 2);
                var pos = (force.transform.position - clone.transform.position);
                pos.y = 0;
                pos.z = Mathf.Min(pos.z, 0);
                force.force = power * pos.normalized;
            }).TakeWhile(x => GeometryUtility.TestPlanesAABB(planes, collider.bounds)).LastOrDefault().Do(x => Destroy(force.gameObject));
        }).LastOrDefault()).Subscribe(x =>
        {
            Destroy(clone);
        }).AddTo(this);

        // This counter is shared by all bricks and reset at every end of frame, which caps brick
        // collision sounds per frame.
        var s_frameCollisions = 0;
        
        LeakTrackingRx.Track(constantForces.ToObservable().SelectMany(x => x.OnCollisionEnterAsObservable()))
            .Subscribe(collision =>
            {
                s_frameCollisions++;
                if(s_frameCollisions > ModelPhysics.MAX_FRAME_COLLISIONS 
                   || collision.contacts.Length == 0
                   || (collision.collider.gameObject.GetComponent<Rigidbody>() != null
                   && collision.collider.transform.GetInstanceID() >= transform.GetInstanceID()
                   || collision.relativeVelocity.sqrMagnitude < 0.1f))
                    return;
                
                var source = SoundManager.instance.playRandomSound(SoundEvent.BRICK_COLLISION);
                // Volume and pitch are each randomised between 0.75 and 1.25.
                source.volume = UnityEngine.Random.value * 0.5f + 0.75f;
                source.pitch = UnityEngine.Random.value * 0.5f + 0.75f;
            }).AddTo(clone);
        
        LeakTrackingRx.Track(Observable.EveryEndOfFrame()).Subscribe(x => s_frameCollisions = 0).AddTo(clone);
        LeakTrackingRx.Track(Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(1.25))).Subscribe(x => SoundManager.instance.playSound(SoundEvent.BUILDER_SWEEP_BRICKS)).AddTo(clone);
        
        m_garageHUD.showArrows = false;
        target.SetActive(false);
        
        // The count still includes the ship being deleted. The previous ship is chosen if there is
        // one, otherwise the next one, so index 0 out of 3 moves to index 1.
        ModelSpecification nextShip = null;
        if (GameStateManager.instance.specificationsManager.userModelSpecifications.Count > 0)
        {
            if (targetIndex > 0)
            {
                m_garageHUD.LeftClicked();
                nextShip = GameStateManager.instance
                    .specificationsManager.userModelSpecifications[targetIndex - 1];
            }
            else if (GameStateManager.instance.specificationsManager.userModelSpecifications.Count > 1)
            {
                m_garageHUD.RightClicked();
                nextShip = GameStateManager.instance
                    .specificationsManager.userModelSpecifications[targetIndex + 1];
            }
        }
        
        // All ships take the deleted ship's rotation so the newly shown one matches its
        // orientation.
        m_shipContainer.Cast<Transform>().ForEach(x => x.localRotation = target.transform.localRotation);
        
        // call delete
        LeakTrackingRx.Track(Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(1.5))).Subscribe(x =>
        {
            // The specification itself is deleted only now, through the delete HUD, with an
            // immediate reload.
            m_garageHUD._deleteHud.indexToRemove = targetIndex;
            m_garageHUD._deleteHud.Delete(true, nextShip);
        }).AddTo(this);
        
        LeakTrackingRx.Track(Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(3))).Subscribe(x =>
        {
            m_garageHUD.showArrows = true;
            RefreshGlow();
        }).AddTo(this);
    }

    private void RefreshGlow()
    {
        if (m_shipContainer == null)
        {
            return;
        }
        
        // currentItem uses the same child offset as DeleteShip, and glow is allowed only on
        // segments below it.
        var currentItem = m_shipContainer.Cast<Transform>().Skip(m_shipList.CurrentItemIndex.Value + 1)
            .FirstOrDefault();
        m_shipContainer.GetComponentsInChildren<ModelSegmentGlow>().ForEach(x =>
        {
            x.allowGlow = x.transform.GetAncestors().Any(y => y == currentItem);
        });
    }
}
