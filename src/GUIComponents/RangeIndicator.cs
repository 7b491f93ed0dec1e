/*
 * Manages named range indicators kept in a static dictionary: each one is an outline circle plus a
 * translucent filled disc, both centred on the hero. Display looks up an indicator by name and
 * enables it, creating the objects under HeroController.instance on first use and otherwise
 * redrawing them at the new radius. UpdateFading, called each frame, fades both out over 0.75 s
 * from the last Display call, and OnSceneLoaded hides any that are showing. An indicator must be
 * registered with Add before Display can find it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace BonfireSilksong.GUIComponents
{
    public class RangeIndicator
    {
        /// <summary>
        /// Lifetime in seconds; alpha goes from 1 to 0 over this span.
        /// </summary>
        private const float RangeDisplayTime = 0.75f;
        /// <summary>
        /// Keyed by Name; Add uses Dictionary.Add, so registering a name twice throws
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, RangeIndicator> _rangeIndicators = new Dictionary<string, RangeIndicator>();
        private readonly string _name;

        /// <summary>
        /// Stays null until the first Enable; the null check doubles as "objects created yet".
        /// </summary>
        private LineRenderer _rangeCircle;
        private float _rangeIndicatorUntil;
        private Color _circleColor;

        private MeshRenderer _rangeDisc;
        private MeshFilter _rangeDiscMesh;
        private Color _discColor;


        public string Name => _name;

        public RangeIndicator(string name)
        {
            _name = name;
        }

        public static void Add(RangeIndicator indicator)
        {
            _rangeIndicators.Add(indicator.Name, indicator);
        }

        /// <summary>
        /// Only indicators whose circle is enabled are touched; their objects are kept and reused
        /// on the next Display.
        /// </summary>
        public static void OnSceneLoaded(Scene oldScene, LoadSceneMode mode)
        {
            foreach (var range in _rangeIndicators.Values)
            {
                if (range._rangeCircle != null && range._rangeCircle.enabled)
                {
                    range._rangeDisc.enabled = false;
                    range._rangeCircle.enabled = false;
                }
            }
        }

        /// <summary>
        /// When time runs out only the circle renderer is disabled; the disc's last applied alpha
        /// is left on its material.
        /// </summary>
        public static void UpdateFading()
        {
            foreach (var range in _rangeIndicators.Values)
            {
                if (range._rangeCircle == null || !range._rangeCircle.enabled) continue;

                float remainingTime = range._rangeIndicatorUntil - Time.time;

                if (remainingTime <= 0)
                {
                    range._rangeCircle.enabled = false;
                    continue; 
                }

                // Example: with 0.3 s left, progress is 0.3 / 0.75 = 0.4, giving circle alpha 0.4
                // and disc alpha 0.08.
                float progress = remainingTime / RangeDisplayTime;

                Color fadingCircleColor = new Color(
                    range._circleColor.r,
                    range._circleColor.g,
                    range._circleColor.b,
                    progress 
                );

                // The disc peaks at alpha 0.2, a fifth of the circle's opacity.
                Color fadingDiscColor = new Color(
                    range._discColor.r,
                    range._discColor.g,
                    range._discColor.b,
                    progress * 0.2f
                );

                range._rangeCircle.startColor = fadingCircleColor;
                range._rangeCircle.endColor = fadingCircleColor;

                range._rangeDisc.material.color = fadingDiscColor;
            }
        }

        /// <summary>
        /// An unknown name does nothing; calling again for a visible indicator restarts its 0.75 s
        /// timer.
        /// </summary>
        public static void Display(string indicatorName, float radius, Color? primaryColor = null, Color? secondaryColor = null)
        {
            // Look up the indicator by name and draw if found
            RangeIndicator indicator = _rangeIndicators.TryGetValue(indicatorName, out var found) ? found : null;
            indicator?.Enable(radius, primaryColor, secondaryColor);
        }

        /// <summary>
        /// Missing colors default to opaque white; only their RGB is used, since UpdateFading
        /// replaces the alpha every frame.
        /// </summary>
        private void Enable(float radius, Color? circleColor, Color? discColor)
        {
            // Handle default colors
            _circleColor = circleColor ?? new Color(1f, 1f, 1f); 
            _discColor = discColor ?? new Color(1f, 1f, 1f);      

            // Create circle if we don't have one
            if (_rangeCircle == null)
            {
                // CreateRangeDisc also sets the radius, so no SetDiscRadius call is needed in this
                // branch.
                CreateRangeDisc(radius);
            }
            else
            {
                // Circle exists, just update radius
                SetDiscRadius(radius);
            }

            // Enable display
            _rangeCircle.enabled = true;
            _rangeDisc.enabled = true; 

            // Set when it should disappear
            _rangeIndicatorUntil = Time.time + RangeDisplayTime;
        }

        /// <summary>
        /// Builds a "RangeCircle" object under the hero with a 128-point looped LineRenderer, plus
        /// a "RangeDisc" child holding the filled mesh.
        /// </summary>
        private void CreateRangeDisc(float radius)
        {
            // Parent object to hang the circle
            var parent = new GameObject("RangeCircle");
            // worldPositionStays false puts the object at the hero's origin, so the circle moves
            // with the hero.
            parent.transform.SetParent(HeroController.instance.transform, false);

            _rangeCircle = parent.AddComponent<LineRenderer>();

            // circle parameters
            int segments = 128;
            float lineWidth = 0.1f;
            

            // configure the actual line
            _rangeCircle.useWorldSpace = false;
            // Joins the last point back to the first, closing the outline.
            _rangeCircle.loop = true;

            _rangeCircle.positionCount = segments;
            _rangeCircle.startWidth = _rangeCircle.endWidth = lineWidth;

            // set line material
            _rangeCircle.material = new Material(Shader.Find("Sprites/Default"))
            {
                color = Color.white
            };

            var child = new GameObject("RangeDisc");
            child.transform.SetParent(parent.transform, false); 

            _rangeDiscMesh = child.AddComponent<MeshFilter>();
            _rangeDisc = child.AddComponent<MeshRenderer>();
            _rangeDisc.material = new Material(Shader.Find("Sprites/Default"))
            {
                color = new Color(1f, 1f, 1f, 0.2f)
            };

            // The line's 128 positions are still unset here; SetDiscRadius places them.
            CreateDiscMesh(radius);
            SetDiscRadius(radius);
        }

        /// <summary>
        /// Builds a triangle fan: vertex 0 at the centre, vertices 1 to 128 on the rim, and one
        /// triangle per segment.
        /// </summary>
        private void CreateDiscMesh(float radius)
        {
            int segments = 128;

            var vertices = new Vector3[segments + 1];
            var triangles = new int[segments * 3]; // each triangle needs 3 vertices

            // vertex 0 is at the center - all triangles share this one
            vertices[0] = Vector3.zero;

            // make the points around edge of circle
            for (int i = 0; i < segments; i++)
            {
                // Steps of 2π/128 around the circle; i = 32 gives angle π/2, the top point (0,
                // radius).
                float angle = (float)i / segments * Mathf.PI * 2f; 

                vertices[i + 1] = new Vector3(
                    Mathf.Cos(angle) * radius,  
                    Mathf.Sin(angle) * radius, 
                    0f
                );
            }

            // connect vertices to make triangles
            for (int i = 0; i < segments; i++)
            {
                // At i = 127, next is 0, so the last triangle is (0, 128, 1) and closes the fan.
                int next = (i + 1) % segments; // next vertex, wraps back to 0 at the end

                triangles[i * 3 + 0] = 0;          
                triangles[i * 3 + 1] = i + 1;     
                triangles[i * 3 + 2] = next + 1;  
            }

            var mesh = new Mesh
            {
                vertices = vertices,
                triangles = triangles
            };

            mesh.RecalculateBounds(); // it doesn't update the shape so need to recalculate manually
            Object.Destroy(_rangeDiscMesh.sharedMesh);
            _rangeDiscMesh.mesh = mesh;
        }

        /// <summary>
        /// Uses the same angle steps as CreateDiscMesh, so the outline points lie exactly on the
        /// disc's rim, then replaces the disc mesh at the new radius.
        /// </summary>
        private void SetDiscRadius(float newRadius)
        {
            int segments = _rangeCircle.positionCount;

            for (int i = 0; i < segments; i++)
            {
                float angle = (float)i / segments * Mathf.PI * 2f;
                _rangeCircle.SetPosition(i, new Vector3(
                    Mathf.Cos(angle) * newRadius,
                    Mathf.Sin(angle) * newRadius,
                    0f
                ));
            }

            CreateDiscMesh(newRadius);
        }
    }
}
