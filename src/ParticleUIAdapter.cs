/*
 * Rescales every particle system under this object whenever the screen's width-to-height ratio
 * changes. Each frame compares the current ratio with the last one. On the first change it walks
 * the hierarchy once to cache the emitters and scale them, and later changes rescale only that
 * cached list. Scaling is relative: each change multiplies the existing multipliers by the new
 * ratio over the old one, so going from ratio A to B and back to A multiplies them by exactly 1 in
 * total.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleUIAdapter : MonoBehaviour
{

	bool _inited;
	
	public float base_width = 1136;
	public float base_height = 640;
	
	private List<ParticleSystem> _particleSystemsOriginalInfo = new List<ParticleSystem>();
	private float _lastScale = 1;
	private float _scale = 1;
	
	void Start()
	{
		// Seeds the comparison with the design ratio, so the first factor is measured against
		// base_width/base_height. A screen already at that ratio never triggers the walk.
		_lastScale = base_width / base_height;
		_AutoAdjustScale();
	}
	
	void Update()
	{
		_AutoAdjustScale();
	}

	
	void _AutoAdjustScale()
	{

		float current = (float)Screen.width / Screen.height;
		if(_lastScale != current)
		{
			// Example: 1136x640 gives 1.775, and a 2340x1080 screen gives about 2.167, so every
			// multiplier is scaled by about 1.22.
			_scale = current / _lastScale;
			
			if(!_inited)
			{
				_SetParticleEmittersScaleRecursively(gameObject.transform);
				_inited = true;
			}
			else
			{
				foreach(ParticleSystem ps in _particleSystemsOriginalInfo)
				{
					_ScaleParticleSystem(ps,_scale);
				}
			}
			
			_scale = 1;
			// The current ratio becomes the new baseline, so the next factor is relative to this
			// change rather than to the design size.
			_lastScale = current;
		}
	}
	
	void _SetParticleEmittersScaleRecursively(Transform gameObjectTransform)
	{	
		// Depth-first: this object's emitter is recorded and scaled before its children are
		// visited, so each system in the tree is registered once.
		ParticleSystem EmitterObject = gameObjectTransform.gameObject.GetComponent<ParticleSystem>();
		if(null != EmitterObject)
		{
			_particleSystemsOriginalInfo.Add(EmitterObject);
			 _ScaleParticleSystem(EmitterObject,_scale);
		}

		int count = gameObjectTransform.childCount;
		for(int i=0;i<count;++i)
		{
			Transform childTransform = gameObjectTransform.GetChild(i);
			_SetParticleEmittersScaleRecursively(childTransform);
		}
	}
	
	void _ScaleParticleSystem(ParticleSystem particleSystem, float scale)
	{
		var main = particleSystem.main;

		// With startSize3D on, each axis has its own size multiplier, so all three are scaled.
		if(main.startSize3D)
		{
			main.startSizeXMultiplier *= scale;
			main.startSizeYMultiplier *= scale;
			main.startSizeZMultiplier *= scale;
		}
		else
		{
			main.startSizeMultiplier *= scale;
		}

		main.startSpeedMultiplier *= scale;

		main.gravityModifierMultiplier *= scale;

		var sizeBySpeed = particleSystem.sizeBySpeed;
		// The speed thresholds for size, colour and rotation by speed are scaled with start speed,
		// so those modules keep mapping the scaled speeds the same way.
		sizeBySpeed.range *= scale;

		var colorBySpeed = particleSystem.colorBySpeed;
		colorBySpeed.range *= scale;

		var rotationBySpeed = particleSystem.rotationBySpeed;
		rotationBySpeed.range *= scale;

		var forceOverLifetime = particleSystem.forceOverLifetime;
		forceOverLifetime.xMultiplier *= scale;
		forceOverLifetime.yMultiplier *= scale;
		forceOverLifetime.zMultiplier *= scale;

		var velocityOverLifetime = particleSystem.velocityOverLifetime;
		velocityOverLifetime.xMultiplier *= scale;
		velocityOverLifetime.yMultiplier *= scale;
		velocityOverLifetime.zMultiplier *= scale;
	}
}
