// Stand-in for the Unity engine's 2D physics (UnityEngine): bodies move by their velocity each fixed step;
// circle and box colliders that start to overlap a moving body's collider send OnCollisionEnter2D (solid) or
// OnTriggerEnter2D (trigger) to the scripts of both objects, once per contact. There is no solver: the scripts
// decide how velocities change. Boxes are axis-aligned. Not the engine; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		public Vector2 velocity;

		public bool freezeRotation;

		static Rigidbody2D()
		{
			EngineLoop.PhysicsStep += Step;
		}

		/// <summary>One fixed step: move the bodies, then report the contacts that began.</summary>
		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			GameObject[] live = GameObject.All.Where(g => g.activeInHierarchy).ToArray();
			foreach (Rigidbody2D body in live.SelectMany(g => g.components.OfType<Rigidbody2D>()).ToArray())
			{
				// Velocity is the only motion here. In Unity, dynamic bodies also fall under
				// Physics2D.gravity scaled by gravityScale; here they never fall.
				if (!body.destroyed && (body.velocity.x != 0f || body.velocity.y != 0f))
				{
					Vector3 p = body.transform.position;
					body.transform.position = new Vector3(p.x + body.velocity.x * dt, p.y + body.velocity.y * dt, p.z);
				}
			}
			Collider2D[] colliders = live.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToArray();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			foreach (Collider2D a in colliders)
			{
				Rigidbody2D body = a.attachedRigidbody;
				if (body == null)
				{
					continue;
				}
				foreach (Collider2D b in colliders)
				{
					if (b == a || b.attachedRigidbody == body || !Collider2D.Overlap(a, b))
					{
						continue;
					}
					(Collider2D, Collider2D) pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(pair);
				}
			}
			List<(Collider2D, Collider2D)> began = now.Where(p => !touching.Contains(p)).ToList();
			touching.Clear();
			touching.UnionWith(now);
			// Only enter messages are sent here. Unity also sends Stay and Exit messages, which
			// never arrive in this stub.
			foreach ((Collider2D a, Collider2D b) in began)
			{
				if (a.destroyed || b.destroyed)
				{
					continue;
				}
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, "OnTriggerEnter2D", b);
					Send(b, "OnTriggerEnter2D", a);
				}
				else
				{
					Send(a, "OnCollisionEnter2D", new Collision2D(b));
					Send(b, "OnCollisionEnter2D", new Collision2D(a));
				}
			}
		}

		static void Send(Collider2D target, string message, object arg)
		{
			if (target.destroyed || !target.gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (MonoBehaviour mb in target.gameObject.components.OfType<MonoBehaviour>().ToArray())
			{
				if (!mb.destroyed)
				{
					Lifecycle.Call(mb, message, arg);
				}
			}
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Vector2 offset;

		internal Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();

		internal Vector2 Center => transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));

		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is CircleCollider2D ca)
			{
				return b is CircleCollider2D cb ? CircleCircle(ca, cb) : b is BoxCollider2D bb && CircleBox(ca, bb);
			}
			if (a is BoxCollider2D ba)
			{
				return b is CircleCollider2D cb ? CircleBox(cb, ba) : b is BoxCollider2D bb && BoxBox(ba, bb);
			}
			return false;
		}

		static bool CircleCircle(CircleCollider2D a, CircleCollider2D b)
		{
			float r = a.WorldRadius + b.WorldRadius;
			Vector2 d = a.Center - b.Center;
			return d.x * d.x + d.y * d.y < r * r;
		}

		static bool CircleBox(CircleCollider2D c, BoxCollider2D b)
		{
			Vector2 center = c.Center;
			Vector2 boxCenter = b.Center;
			Vector2 half = b.WorldHalfSize;
			float nx = Math.Clamp(center.x, boxCenter.x - half.x, boxCenter.x + half.x);
			float ny = Math.Clamp(center.y, boxCenter.y - half.y, boxCenter.y + half.y);
			float dx = center.x - nx;
			float dy = center.y - ny;
			float r = c.WorldRadius;
			return dx * dx + dy * dy < r * r;
		}

		static bool BoxBox(BoxCollider2D a, BoxCollider2D b)
		{
			Vector2 d = a.Center - b.Center;
			Vector2 ha = a.WorldHalfSize;
			Vector2 hb = b.WorldHalfSize;
			return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal Vector2 WorldHalfSize
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
			}
		}
	}

	/// <summary>A contact as one of its two objects sees it: collider is the other one.</summary>
	public class Collision2D
	{
		internal Collision2D(Collider2D other)
		{
			collider = other;
		}

		public Collider2D collider { get; }
	}
}
