/*
 * Moves a single mass attached to a fixed anchor by a spring of rest length len, using explicit
 * Euler steps of 0.01 with gravity, velocity damping and a Hooke's-law force.
 */
using UnityEngine;

public class SpringObject {

	private Vector3 startPoint;
	private Vector3 velocity;
	private float length;
	private float gravity = 9.80665f;
	private float dt = 0.01f;
	
	private float mass = 1f;
	float damp = 0.25f;
	float k = 200f;
	
	public SpringObject (float x,float y,float z,float len,float m, float d, float k){
		this.startPoint = new Vector3(x,y,z);
		this.length = len;
		this.mass = m;
		this.damp = d;
		this.k = k;
	}
	public SpringObject (float x,float y,float z,float len){
		this.startPoint = new Vector3(x,y,z);
		this.length = len;
	}
	
	public Vector3 GetPosition(Vector3 position){
		Vector3 result = new Vector3(position.x,position.y,position.z);
		// Velocity is kept in this object, so each call advances one step; feeding the returned
		// position back in on the next call keeps the motion consistent.
		velocity += GetForce(position)/mass*dt;
		result += velocity*dt;
		return result;
	}
	
	public Vector3 GetForce(Vector3 position){
		Vector3 result = Vector3.zero;
		result.y -= this.mass*gravity;
		result -= this.velocity*damp;
		// Force acts along the direction from startPoint to position, scaled by how far the
		// distance from startPoint differs from length.
		result += (position - this.startPoint).normalized * ((length - (this.startPoint - position).magnitude)*k);
		return result;
	}
}
