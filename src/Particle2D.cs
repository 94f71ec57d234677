/*
 * Plays a 2D particle effect as UI Images. Play parses a plist XML TextAsset into emitter settings
 * and a fixed-size particle pool, and FixedUpdate then drives action. action emits particles at a
 * steady rate and moves them either by gravity with radial and tangential acceleration (mode 0) or
 * along a turning radius (other modes). Live particles always fill pool indices 0 to
 * _particleCount-1, because a dead one is overwritten by the last live one. action does nothing
 * until Play sets _isready; once a finite duration ends and the last particle dies, the GameObject
 * destroys itself.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Plays once from Start, so plistfile and texsp must be assigned by then: Play reads
/// plistfile.text and binds texsp as the material's _MainTex.
/// </summary>
public class Particle2D : MonoBehaviour {
    public TextAsset plistfile;
    public Texture2D texsp;

    //粒子池
    private int _totalParticles = 0;
    /// <summary>
    /// Sized by maxParticles; slots past _particleCount are free and may still hold a hidden sprite
    /// from an earlier use.
    /// </summary>
    private tParticle[] _particles;
    //是否工作
    private bool _isActive = false;
    //发射方式
    private int _emitterMode = 0;
    //是否销毁自己
    private bool _isAutoRemoveOnFinish = false;


    /* 粒子属性 */
    //发射角度
    private float _angle = 0.0f;
    /// <summary>
    /// Each Var field is a spread: initParticle adds Var times a random value in [-1, 1] to the
    /// base, so angle 90 with angleVariance 10 gives 80 to 100 degrees.
    /// </summary>
    private float _angleVar = 0.0f;
    //工作时间（-1表示永久）
    private float _duration = 0.0f;
    //颜色混合
    private int _blendFuncSrc = 0;
    private int _blendFuncDst = 0;
    //颜色相关
    private Color _startColor;
    private Color _startColorVar;
    private Color _endColor;
    private Color _endColorVar;
    //颗粒大小
    private float _startSize = 0.0f;
    private float _startSizeVar = 0.0f;
    /// <summary>
    /// An _endSize of exactly -1 keeps each particle at its start size for its whole life.
    /// </summary>
    private float _endSize = 0.0f;
    private float _endSizeVar = 0.0f;
    //位置偏移
    private Vector2 _posVar;
    //旋转
    private float _startSpin = 0.0f;
    /// <summary>
    /// Spins are in degrees and become the z rotation of each sprite.
    /// </summary>
    private float _startSpinVar = 0.0f;
    private float _endSpin = 0.0f;
    private float _endSpinVar = 0.0f;

    //发射器类型A
    private ModeA modeA;
    //类型B
    private ModeB modeB;

    // 发射器相关属性
    //声明周期(秒s)
    private float _life = 0.0f;
    //发射速率
    private float _emissionRate = 0.0f;
    /// <summary>
    /// _emissionRate is set in Play to _totalParticles / _life, so the pool refills about as fast
    /// as particles die at the mean lifespan; 100 particles and a 2 s life give 50 per second.
    /// </summary>
    private float _lifeVar = 0.0f;


    // 当前时刻存活颗粒数量
    private int _particleCount = 0;
    // 发送粒子计数器
    private float _emitCounter = 0.0f;
    // 运行时间
    private float _elapsed = 0.0f;

    //shader
    public Shader useShader = null;
    /// <summary>
    /// One material per Play, shared by every particle Image; clean and OnDestroy destroy it.
    /// </summary>
    Material _mt;

    //plist解析
    private System.Xml.XmlDocument plistdata = new System.Xml.XmlDocument();
    /// <summary>
    /// Gates action until Play has finished parsing; clean clears it again.
    /// </summary>
    private bool _isready = false;
    /// <summary>
    /// Parent of all particle sprites, so destroying it removes every sprite at once.
    /// </summary>
    private GameObject particleNode;


    /// <summary>
    /// Replaces the pool with fresh particles and turns emission on; the mode reset here is read
    /// again from the plist by Play afterwards.
    /// </summary>
    private void initWithTotalParticles(int numberOfParticles) {
        _totalParticles = numberOfParticles;
        _particles = new tParticle[numberOfParticles];
        _isActive = true;
        _emitterMode = 0;
        _isAutoRemoveOnFinish = false;

        for (int i = 0; i < numberOfParticles; i++) {
            tParticle pat = new tParticle();
            _particles[i] = pat;
        }
    }

    //清理节点
    public void clean()
    {
        if(particleNode)
        {
            // DestroyImmediate removes the node and its sprite children right away rather than at
            // the end of the frame.
            GameObject.DestroyImmediate(particleNode);
        }
        if(_mt)
        {
            Destroy(_mt);
        }
        particleNode = null;
        _particleCount = 0;
        _emitCounter = 0.0f;
        _elapsed = 0.0f;
        // With _isready false, action returns at once until Play runs again.
        _isready = false;
    }

    /// <summary>
    /// Each call creates a new child node and rereads the plist. Any missing required key throws
    /// KeyNotFoundException. Numbers are read in the plist's format (a dot before decimals) under
    /// any culture.
    /// </summary>
    public void Play()
    {
        particleNode = new GameObject();
        particleNode.name = "ParticleNode";
        // The UI layer and worldPositionStays false keep the node at its parent's local origin
        // inside the canvas.
        particleNode.layer = LayerMask.NameToLayer("UI");
        particleNode.transform.SetParent(this.gameObject.transform, false);
       
        if (useShader == null)
        {
            // Used only when no shader was assigned; the found shader is kept for later calls.
            useShader = Shader.Find("Particles/Additive");
        }
        _mt = new Material(useShader);
        _mt.SetTexture("_MainTex", texsp);

        // Keeps LoadXml from resolving external resources such as a DOCTYPE's DTD.
        plistdata.XmlResolver = null;
        plistdata.LoadXml(plistfile.text);
        System.Xml.XmlNode root = plistdata.SelectSingleNode("plist");
        System.Xml.XmlNode dict = root.SelectSingleNode("dict");
        // The plist dict alternates key and value elements, so pair i is children 2i and 2i+1; an
        // unpaired trailing child is ignored and a repeated key keeps its last value.
        int childNodesCount = dict.ChildNodes.Count / 2;
        Dictionary<string, string> valueDic = new Dictionary<string, string>();
        for (int i = 0; i < childNodesCount; i++)
        {
            XmlNode kvkey = dict.ChildNodes[i * 2];
            XmlNode kvvalue = dict.ChildNodes[i * 2 + 1];
            valueDic[kvkey.InnerText] = kvvalue.InnerText;
        }

        // Pool size is read first because initWithTotalParticles resets the emitter mode, which is
        // read again further down.
        int numparticle = Convert.ToInt32(valueDic["maxParticles"], CultureInfo.InvariantCulture);
        initWithTotalParticles(numparticle);

        _angle = Convert.ToSingle(valueDic["angle"], CultureInfo.InvariantCulture);
        _angleVar = Convert.ToSingle(valueDic["angleVariance"], CultureInfo.InvariantCulture);
        _duration = Convert.ToSingle(valueDic["duration"], CultureInfo.InvariantCulture);
        _blendFuncSrc = Convert.ToInt32(valueDic["blendFuncSource"], CultureInfo.InvariantCulture);
        _blendFuncDst = Convert.ToInt32(valueDic["blendFuncDestination"], CultureInfo.InvariantCulture);
        _startColor.r = Convert.ToSingle(valueDic["startColorRed"], CultureInfo.InvariantCulture);
        _startColor.g = Convert.ToSingle(valueDic["startColorGreen"], CultureInfo.InvariantCulture);
        _startColor.b = Convert.ToSingle(valueDic["startColorBlue"], CultureInfo.InvariantCulture);
        _startColor.a = Convert.ToSingle(valueDic["startColorAlpha"], CultureInfo.InvariantCulture);
        _startColorVar.r = Convert.ToSingle(valueDic["startColorVarianceRed"], CultureInfo.InvariantCulture);
        _startColorVar.g = Convert.ToSingle(valueDic["startColorVarianceGreen"], CultureInfo.InvariantCulture);
        _startColorVar.b = Convert.ToSingle(valueDic["startColorVarianceBlue"], CultureInfo.InvariantCulture);
        _startColorVar.a = Convert.ToSingle(valueDic["startColorVarianceAlpha"], CultureInfo.InvariantCulture);
        _endColor.r = Convert.ToSingle(valueDic["finishColorRed"], CultureInfo.InvariantCulture);
        _endColor.g = Convert.ToSingle(valueDic["finishColorGreen"], CultureInfo.InvariantCulture);
        _endColor.b = Convert.ToSingle(valueDic["finishColorBlue"], CultureInfo.InvariantCulture);
        _endColor.a = Convert.ToSingle(valueDic["finishColorAlpha"], CultureInfo.InvariantCulture);
        _endColorVar.r = Convert.ToSingle(valueDic["finishColorVarianceRed"], CultureInfo.InvariantCulture);
        _endColorVar.g = Convert.ToSingle(valueDic["finishColorVarianceGreen"], CultureInfo.InvariantCulture);
        _endColorVar.b = Convert.ToSingle(valueDic["finishColorVarianceBlue"], CultureInfo.InvariantCulture);
        _endColorVar.a = Convert.ToSingle(valueDic["finishColorVarianceAlpha"], CultureInfo.InvariantCulture);
        _startSize = Convert.ToSingle(valueDic["startParticleSize"], CultureInfo.InvariantCulture);
        _startSizeVar = Convert.ToSingle(valueDic["startParticleSizeVariance"], CultureInfo.InvariantCulture);
        _endSize = Convert.ToSingle(valueDic["finishParticleSize"], CultureInfo.InvariantCulture);
        _endSizeVar = Convert.ToSingle(valueDic["finishParticleSizeVariance"], CultureInfo.InvariantCulture);
        _posVar.x = Convert.ToSingle(valueDic["sourcePositionVariancex"], CultureInfo.InvariantCulture);
        _posVar.y = Convert.ToSingle(valueDic["sourcePositionVariancey"], CultureInfo.InvariantCulture);
        _startSpin = Convert.ToSingle(valueDic["rotationStart"], CultureInfo.InvariantCulture);
        _startSpinVar = Convert.ToSingle(valueDic["rotationStartVariance"], CultureInfo.InvariantCulture);
        _endSpin = Convert.ToSingle(valueDic["rotationEnd"], CultureInfo.InvariantCulture);
        _endSpinVar = Convert.ToSingle(valueDic["rotationEndVariance"], CultureInfo.InvariantCulture);
        // Parsed as a float and truncated, so text such as 1.0 also works; 0 selects gravity mode
        // A, any other value the radial mode B.
        _emitterMode = (int)Convert.ToSingle(valueDic["emitterType"], CultureInfo.InvariantCulture);

        if (_emitterMode == 0)
        {
            modeA = new ModeA();
            modeA.gravityx = Convert.ToSingle(valueDic["gravityx"], CultureInfo.InvariantCulture);
            modeA.gravityy = Convert.ToSingle(valueDic["gravityy"], CultureInfo.InvariantCulture);
            modeA.speed = Convert.ToSingle(valueDic["speed"], CultureInfo.InvariantCulture);
            modeA.speedVar = Convert.ToSingle(valueDic["speedVariance"], CultureInfo.InvariantCulture);
            modeA.radialAccel = Convert.ToSingle(valueDic["radialAcceleration"], CultureInfo.InvariantCulture);
            modeA.radialAccelVar = Convert.ToSingle(valueDic["radialAccelVariance"], CultureInfo.InvariantCulture);
            modeA.tangentialAccel = Convert.ToSingle(valueDic["tangentialAcceleration"], CultureInfo.InvariantCulture);
            modeA.tangentialAccelVar = Convert.ToSingle(valueDic["tangentialAccelVariance"], CultureInfo.InvariantCulture);
            //工作判定
            modeA.rotationIsDir = false;
            // Only the key's presence counts; its value is not read.
            if (valueDic.ContainsKey("rotationIsDir"))
            {
                modeA.rotationIsDir = true;
            }
        }
        else
        {
            modeB = new ModeB();
            // maxRadius becomes the start radius and minRadius the end radius, so particles move
            // from the outer radius toward the inner one.
            modeB.startRadiusVar = Convert.ToSingle(valueDic["maxRadiusVariance"], CultureInfo.InvariantCulture);
            modeB.startRadius = Convert.ToSingle(valueDic["maxRadius"], CultureInfo.InvariantCulture);
            modeB.endRadius = Convert.ToSingle(valueDic["minRadius"], CultureInfo.InvariantCulture);
            modeB.endRadiusVar = 0.0f;
            modeB.rotatePerSecond = Convert.ToSingle(valueDic["rotatePerSecond"], CultureInfo.InvariantCulture);
            modeB.rotatePerSecondVar = Convert.ToSingle(valueDic["rotatePerSecondVariance"], CultureInfo.InvariantCulture);
            //判定是否有endradiusvar字段
            if (valueDic.ContainsKey("minRadiusVariance"))
            {
                // This key is optional; without it the end radius has no spread.
                modeB.endRadiusVar = Convert.ToSingle(valueDic["minRadiusVariance"], CultureInfo.InvariantCulture);
            }

        }
        _life = Convert.ToSingle(valueDic["particleLifespan"], CultureInfo.InvariantCulture);
        // A zero lifespan would make the emission rate below infinite, so it becomes 0.1 s.
        if (_life == 0.0f) _life = 0.1f;
        _lifeVar = Convert.ToSingle(valueDic["particleLifespanVariance"], CultureInfo.InvariantCulture);
        _emissionRate = _totalParticles / _life;
        _isready = true;
    }

    void Start () {
        // The plist is parsed as soon as the component starts.
        Play();
	}
        
    private float CCRANDOM_MINUS1_1() {
        return UnityEngine.Random.Range(-1.0f, 1.0f);
    }

    /// <summary>
    /// Multiplies by pi/180; 90 degrees gives about 1.5708 radians.
    /// </summary>
    private float CC_DEGREES_TO_RADIANS(float ag) {
        return 0.017453292f*(ag);
    }

    /// <summary>
    /// Bounds given in reverse order are swapped first: clampf(1.3, 0, 1) returns 1 and clampf(0.5,
    /// 1, 0) returns 0.5.
    /// </summary>
    private float clampf(float value, float min_inclusive, float max_inclusive) {
        if (min_inclusive > max_inclusive) {
            float swap = min_inclusive;
            min_inclusive = max_inclusive;
            max_inclusive = swap;
        }
        return value < min_inclusive ? min_inclusive : value < max_inclusive ? value : max_inclusive;
    }

    /// <summary>
    /// Returns the vector unchanged when its squared length is exactly 1 or its length is below
    /// 1e-6, else scales it to unit length; (3, 4) becomes (0.6, 0.8).
    /// </summary>
    private Vector2 normalize(float xx, float yy) {
        Vector2 _vector = new Vector2(xx, yy);
        float n = xx * xx + yy * yy;
        if (n == 1.0f) {
            return _vector;
        }
        n = Mathf.Sqrt(n);
        if (n < 1e-6f)
            return _vector;
        n = 1.0f / n;
        xx *= n;
        yy *= n;
        _vector.x = xx;
        _vector.y = yy;
        return _vector;
    }

    /// <summary>
    /// Rolls every per-particle value from the emitter settings and turns each start and end pair
    /// into a per-second delta over the particle's lifetime, so linear stepping in action reaches
    /// the end value as the time runs out.
    /// </summary>
    private void initParticle(tParticle particle) {
        particle._timeToLive = _life + _lifeVar * CCRANDOM_MINUS1_1();
        // The 0.1 s floor also keeps every division by _timeToLive below finite.
        particle._timeToLive = Mathf.Max(0.1f, particle._timeToLive);
        // Positions are relative to particleNode's origin, offset by up to _posVar on each axis.
        particle._pos.x = _posVar.x * CCRANDOM_MINUS1_1();
        particle._pos.y = _posVar.y * CCRANDOM_MINUS1_1();

        Color start = new Color(
            clampf(_startColor.r + _startColorVar.r * CCRANDOM_MINUS1_1(), 0.0f, 1.0f),
            clampf(_startColor.g + _startColorVar.g * CCRANDOM_MINUS1_1(), 0.0f, 1.0f),
            clampf(_startColor.b + _startColorVar.b * CCRANDOM_MINUS1_1(), 0.0f, 1.0f),
            clampf(_startColor.a + _startColorVar.a * CCRANDOM_MINUS1_1(), 0.0f, 1.0f)
        );
        Color end = new Color(
            clampf(_endColor.r + _endColorVar.r * CCRANDOM_MINUS1_1(), 0.0f, 1.0f),
            clampf(_endColor.g + _endColorVar.g * CCRANDOM_MINUS1_1(), 0.0f, 1.0f),
            clampf(_endColor.b + _endColorVar.b * CCRANDOM_MINUS1_1(), 0.0f, 1.0f),
            clampf(_endColor.a + _endColorVar.a * CCRANDOM_MINUS1_1(), 0.0f, 1.0f)
        );

        particle._color.r = start.r;
        particle._color.g = start.g;
        particle._color.b = start.b;
        particle._color.a = start.a;
        // Alpha going from 1 to 0 over 2 s gives a delta of -0.5 per second.
        particle._deltaColor.r = (end.r - start.r) / particle._timeToLive;
        particle._deltaColor.g = (end.g - start.g) / particle._timeToLive;
        particle._deltaColor.b = (end.b - start.b) / particle._timeToLive;
        particle._deltaColor.a = (end.a - start.a) / particle._timeToLive;

        float startS = _startSize + _startSizeVar * CCRANDOM_MINUS1_1();
        startS = Mathf.Max(0.0f, startS);
        particle._size = startS;
        if (_endSize == -1.0f) {
            particle._deltaSize = 0;
        } else {
            float endS = _endSize + _endSizeVar * CCRANDOM_MINUS1_1();
            endS = Mathf.Max(0.0f, endS);
            // A size of 32 shrinking to 0 over 2 s changes by -16 per second.
            particle._deltaSize = (endS - startS) / particle._timeToLive;
        }

        //开始、结束角度
        float startA = _startSpin + _startSpinVar * CCRANDOM_MINUS1_1();
        float endA = _endSpin + _endSpinVar * CCRANDOM_MINUS1_1();
        particle._rotation = startA;
        particle._deltaRotation = (endA - startA) / particle._timeToLive;

        //角度
        float angle = CC_DEGREES_TO_RADIANS(_angle + _angleVar * CCRANDOM_MINUS1_1());
        if (_emitterMode == 0) {
            particle.modeA = new ParticleModeA();
            float cosa = Mathf.Cos(angle);
            float sina = Mathf.Sin(angle);
            float speed = modeA.speed + modeA.speedVar * CCRANDOM_MINUS1_1();
            // Initial velocity follows the emission angle with the rolled speed; angle 90 and
            // speed 100 give (0, 100).
            particle.modeA.dirx = cosa * speed;
            particle.modeA.diry = sina * speed;

            particle.modeA.radialAccel = modeA.radialAccel + modeA.radialAccelVar * CCRANDOM_MINUS1_1();
            particle.modeA.tangentialAccel = modeA.tangentialAccel + modeA.tangentialAccelVar * CCRANDOM_MINUS1_1();
        } else {
            particle.modeB = new ParticleModeB();
            float startRadius = modeB.startRadius + modeB.startRadiusVar * CCRANDOM_MINUS1_1();
            float endRadius = modeB.endRadius + modeB.endRadiusVar * CCRANDOM_MINUS1_1();
            particle.modeB.radius = startRadius;
            // The -1 check is on the base end radius, not the rolled one, so -1 keeps the radius
            // constant whatever its spread.
            if (modeB.endRadius == -1) {
                particle.modeB.deltaRadius = 0.0f;
            } else {
                particle.modeB.deltaRadius = (endRadius - startRadius) / particle._timeToLive;
            }
            particle.modeB.angle = angle;
            // rotatePerSecond is in degrees per second in the plist; the stored value is in
            // radians per second to match the angle it is added to in action.
            particle.modeB.degreesPerSecond = CC_DEGREES_TO_RADIANS(modeB.rotatePerSecond + modeB.rotatePerSecondVar * CCRANDOM_MINUS1_1());
        }
    }
        
    // 新增颗粒
    private void addParticle() {
        //超出颗粒池，则不添加新的
        if (_particleCount == _totalParticles) {
            // A request on a full pool is dropped.
            return;
        }
        // 从颗粒池取出颗粒信息
        tParticle particle = _particles[_particleCount];
        // The slot's object is reused, keeping any sprite it already owns.
        initParticle(particle);
        // 颗粒计数器++
        _particleCount++;
    }
        
    // 停止系统工作，但是不销毁系统，等待该系统下所有颗粒的存活状态为false了，才自动销毁系统，因为不能让还在存活的颗粒生存周期了
    private void stopSystem() {
        // Pinning _elapsed at _duration ends emission; live particles keep updating until they
        // die, and then action destroys the object.
        _isActive = false;
        _elapsed = _duration;
        _emitCounter = 0.0f;
    }

    /// <summary>
    /// One simulation step of dt seconds: emit due particles, advance or retire each live one, hide
    /// unused sprites, and destroy the object once it has stopped and is empty.
    /// </summary>
    public void action(float dt) {
        if (!_isready)
        {
            return;
        }
        // _emissionRate is zero only when maxParticles is zero; then nothing is emitted and the
        // duration never runs out.
        if (_isActive && _emissionRate != 0) {
            float rate = 1.0f / _emissionRate;
            // Time only accrues while a slot is free, so a full pool does not save up a burst for
            // later.
            if (_particleCount < _totalParticles) {
                _emitCounter += dt;
            }
            // Emits one particle per rate seconds of stored time; rate 0.02 and dt 0.05 emit two
            // and carry 0.01 into the next step.
            while (_particleCount < _totalParticles && _emitCounter > rate) {
                // 新增颗粒
                addParticle();
                _emitCounter -= rate;
            }
            _elapsed += dt;
            // A duration of -1 keeps emitting for as long as the object lives.
            if (_duration != -1 && _duration < _elapsed) {
                // 暂停粒子系统
                stopSystem();
            }
        }
        //已存在的颗粒每帧进行属性变化，以及销毁判断，如dt为0.02s，为每一帧的间隔
        for (int i = 0; i < _particleCount; ) {
            // i advances only past a survivor; a dead particle is replaced by the last live one,
            // which has not yet been stepped this frame and is stepped at the same index, so each
            // live particle moves exactly once per step.
            tParticle currentParticle = _particles[i];
            currentParticle._timeToLive -= dt;
            if (currentParticle._timeToLive > 0.0f) {
                if (_emitterMode == 0) {
                    Vector2 tmp = new Vector2(0.0f, 0.0f);
                    Vector2 radial = new Vector2(0.0f, 0.0f);
                    Vector2 tangential = new Vector2(0.0f, 0.0f);
                    // Radial direction is the unit vector from the emitter to the particle; at the
                    // origin it stays zero, so only gravity acts.
                    if (currentParticle._pos.x != 0.0f || currentParticle._pos.y != 0.0f) {
                        radial = this.normalize(currentParticle._pos.x, currentParticle._pos.y);
                    }
                    tangential.x = radial.x;
                    tangential.y = radial.y;
                    radial.x *= currentParticle.modeA.radialAccel;
                    radial.y *= currentParticle.modeA.radialAccel;
                    // Mapping (x, y) to (-y, x) turns the radial direction 90 degrees
                    // counter-clockwise; at pos (10, 0) with radialAccel 5 and tangentialAccel 2
                    // the accelerations are (5, 0) and (0, 2).
                    float newy = tangential.x;
                    tangential.x = -tangential.y;
                    tangential.y = newy;
                    tangential.x *= currentParticle.modeA.tangentialAccel;
                    tangential.y *= currentParticle.modeA.tangentialAccel;
                    tmp.x = radial.x + tangential.x + modeA.gravityx;
                    tmp.y = radial.y + tangential.y + modeA.gravityy;
                    // Acceleration updates the velocity first, and the new velocity then moves the
                    // position, both scaled by dt.
                    tmp.x *= dt;
                    tmp.y *= dt;
                    currentParticle.modeA.dirx += tmp.x;
                    currentParticle.modeA.diry += tmp.y;
                    tmp.x = currentParticle.modeA.dirx * dt;
                    tmp.y = currentParticle.modeA.diry * dt;
                    currentParticle._pos.x = currentParticle._pos.x + tmp.x;
                    currentParticle._pos.y = currentParticle._pos.y + tmp.y;
                } else {
                    currentParticle.modeB.angle += currentParticle.modeB.degreesPerSecond * dt;
                    currentParticle.modeB.radius += currentParticle.modeB.deltaRadius * dt;
                    // The particle sits opposite the direction of its angle: angle 0 and radius 50
                    // put it at (-50, 0).
                    currentParticle._pos.x = -Mathf.Cos(currentParticle.modeB.angle) * currentParticle.modeB.radius;
                    currentParticle._pos.y = -Mathf.Sin(currentParticle.modeB.angle) * currentParticle.modeB.radius;
                }
                currentParticle._color.r += currentParticle._deltaColor.r * dt;
                currentParticle._color.g += currentParticle._deltaColor.g * dt;
                currentParticle._color.b += currentParticle._deltaColor.b * dt;
                currentParticle._color.a += currentParticle._deltaColor.a * dt;
                currentParticle._size += currentParticle._deltaSize * dt;
                // Size stops at zero even when the delta would carry it below.
                currentParticle._size = Mathf.Max(0, currentParticle._size);
                currentParticle._rotation += currentParticle._deltaRotation * dt;
                // A slot's sprite is created on its first update and then stays with that slot.
                if(currentParticle._sprite==null)
                {
                    currentParticle._sprite = new GameObject();
                    currentParticle._sprite.layer = LayerMask.NameToLayer("UI");
                    currentParticle._img=currentParticle._sprite.AddComponent<Image>();
                    currentParticle._sprite.transform.SetParent(particleNode.transform);
                    currentParticle._sprite.transform.localScale = Vector3.one;
                    currentParticle._rectTransform = currentParticle._sprite.GetComponent<RectTransform>();
                    currentParticle._img.material = _mt;
                    // Particle images take no raycasts, so they never block UI input beneath them.
                    currentParticle._img.raycastTarget = false;

                }
                currentParticle._sprite.transform.localPosition = new Vector3(currentParticle._pos.x, currentParticle._pos.y, 0.0f);
                currentParticle._rectTransform.sizeDelta = new Vector2(currentParticle._size, currentParticle._size);
                currentParticle._sprite.transform.localRotation = Quaternion.Euler(0, 0, currentParticle._rotation);
                currentParticle._img.color = new Color(currentParticle._color.r, currentParticle._color.g, currentParticle._color.b, currentParticle._color.a);
                currentParticle._sprite.SetActive(true);
                i++;
            } else {
                //未存活的颗粒，是否选择替代（由于粒子池是从index顺序消化空间的，所以需要排序未活亡的颗粒丢到最后，避免浪费空间）
                if (i != _particleCount - 1) {
                    // set copies simulation state but not _sprite, _img or _rectTransform, so each
                    // slot keeps its own display objects.
                    _particles[i].set(_particles[_particleCount - 1]);
                }
                _particleCount--;
                if (_particleCount == 0 && _isAutoRemoveOnFinish) {
                    Destroy(this.gameObject);
                    return;
                }
            }
        }
        //索引小于存活颗粒数量的显示sprite，其余隐藏
        for(int i=_particleCount;i<_totalParticles;i++)
        {
            // Free slots are hidden, not destroyed, so their sprites can be shown again on reuse.
            if(_particles[i]._sprite)
            {
                _particles[i]._sprite.SetActive(false);
            }
        }
        // Only reached after stopSystem: once emission has stopped and the last particle has died,
        // the GameObject is removed.
        if (!_isActive && _particleCount == 0) {
            Destroy(this.gameObject);
            return;
        }
    }

    void FixedUpdate()
    {
        // Stepping on the fixed timestep keeps the motion independent of the rendering frame rate.
        action(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Destroys the material made in Play, which is not destroyed with the object.
    /// </summary>
    void OnDestroy()
    {
        if(_mt)
        {
            Destroy(_mt);
        }
    }

    /// <summary>
    /// Per-particle mode A state: velocity (dirx, diry) in units per second and the rolled radial
    /// and tangential accelerations.
    /// </summary>
    private class ParticleModeA {
        public float dirx = 0.0f;
        public float diry = 0.0f;
        public float radialAccel = 0.0f;
        public float tangentialAccel = 0.0f;
    }

    /// <summary>
    /// Per-particle mode B state: angle in radians, its change per second in radians, the radius
    /// and the radius change per second.
    /// </summary>
    private class ParticleModeB {
        public float angle = 0.0f;
        public float degreesPerSecond = 0.0f;
        public float radius = 0.0f;
        public float deltaRadius = 0.0f;
    }

    /// <summary>
    /// One pool slot; each value has a per-second delta applied by action, and _timeToLive counts
    /// down in seconds.
    /// </summary>
    private class tParticle {
        public Vector2 _pos;
        public Color _color;
        public Color _deltaColor;
        public float _size = 0.0f;
        public float _deltaSize = 0.0f;
        public float _rotation = 0.0f;
        public float _deltaRotation = 0.0f;
        public float _timeToLive = 0.0f;
        public ParticleModeA modeA;
        public ParticleModeB modeB;
        public GameObject _sprite;
        public Image _img;
        public RectTransform _rectTransform;

        /// <summary>
        /// Mode data is copied only into a mode object the target already has; both slots of a swap
        /// are live and were set up by initParticle in the same mode.
        /// </summary>
        public void set(tParticle v)
        {
            _pos.x = v._pos.x;
            _pos.y = v._pos.y;
            _color.r = v._color.r;
            _color.g = v._color.g;
            _color.b = v._color.b;
            _color.a = v._color.a;
            _deltaColor.r = v._deltaColor.r;
            _deltaColor.g = v._deltaColor.g;
            _deltaColor.b = v._deltaColor.b;
            _deltaColor.a = v._deltaColor.a;
            _size = v._size;
            _deltaSize = v._deltaSize;
            _rotation = v._rotation;
            _deltaRotation = v._deltaRotation;
            _timeToLive = v._timeToLive;

            if (modeA != null)
            {
                modeA.dirx = v.modeA.dirx;
                modeA.diry = v.modeA.diry;
                modeA.radialAccel = v.modeA.radialAccel;
                modeA.tangentialAccel = v.modeA.tangentialAccel;
            }

            if(modeB!=null)
            {
                modeB.angle = v.modeB.angle;
                modeB.degreesPerSecond = v.modeB.degreesPerSecond;
                modeB.radius = v.modeB.radius;
                modeB.deltaRadius = v.modeB.deltaRadius;
            }
        }
    }
    /// <summary>
    /// Emitter-wide gravity-mode settings filled by Play; each Var field is a spread for
    /// initParticle.
    /// </summary>
    private class ModeA {
        public float gravityx = 0.0f;
        public float gravityy = 0.0f;
        public float speed = 0.0f;
        public float speedVar = 0.0f;
        public float radialAccel = 0.0f;
        public float radialAccelVar = 0.0f;
        public float tangentialAccel = 0.0f;
        public float tangentialAccelVar = 0.0f;
        public bool rotationIsDir = false;
    }
    /// <summary>
    /// Emitter-wide radial-mode settings; the start and end radii come from the plist's maxRadius
    /// and minRadius.
    /// </summary>
    private class ModeB {
        public float startRadiusVar = 0.0f;
        public float startRadius = 0.0f;
        public float endRadius = 0.0f;
        public float endRadiusVar = 0.0f;
        public float rotatePerSecond = 0.0f;
        public float rotatePerSecondVar = 0.0f;
    }
}
