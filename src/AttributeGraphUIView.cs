/*
 * Draws a filled five-sided radar chart of a character's five attribute revisions as a UI graphic.
 * SetUp turns each revision into a 0–100 rate, stores them in order and marks the vertices dirty.
 * OnPopulateMesh then places one vertex per rate around the origin, has Triangulator split the
 * polygon into triangles and writes the result into the mesh. The rates list is the state shared
 * between the two, so SetUp must run before the mesh is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class AttributeGraphUIView : Graphic
    {
        /// <summary>
        /// Sets the angle between vertices (360 / polygonalNumber); the vertex count itself stays
        /// at five.
        /// </summary>
        private int polygonalNumber = 5;
        private List<float> rates = new List<float>();

        public AttributeGraphUIView()
        {
        }

        // 多角形グラフの数値入れる
        public void SetUp(Character _character, int _polygonal = 5)
        {
            // rates is cleared first, so each SetUp replaces the five values the chart reads.
            this.rates.Clear();
            polygonalNumber = _polygonal;
            float fireRate = ((float) _character.revisionAttrFire + 100) / 200 * 100; // +-0: 50%,  -100: 0%, +100: 100%
            this.rates.Add(fireRate);
            // Each rate uses the same mapping; for example, a revision of +40 gives (140 / 200) *
            // 100 = 70.
            float waterRate = ((float) _character.revisionAttrWater + 100) / 200 * 100;
            this.rates.Add(waterRate);
            float earthRate = ((float) _character.revisionAttrEarth + 100) / 200 * 100;
            this.rates.Add(earthRate);
            float lightRate = ((float) _character.revisionAttrLight + 100) / 200 * 100;
            this.rates.Add(lightRate);
            float darkRate = ((float) _character.revisionAttrDark + 100) / 200 * 100;
            this.rates.Add(darkRate);
            // Makes the Graphic rebuild its mesh, so the new rates reach OnPopulateMesh.
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(Mesh m)
        {
            // With the default 5 the step is 72 degrees.
            float intervalDegree = 360f / this.polygonalNumber;
            var vertexPositions = new Vector2[5];
            // The loop reads rates[0..4], so rates must hold at least five entries.
            for (int i = 0; i < 5; ++i)
            {
                // Sin drives x and Cos drives y, so vertex 0 points straight up and later vertices
                // go clockwise. At 72 degrees with rate 50, x ≈ 47.6 and y ≈ 15.5, so each rate is
                // the vertex's distance from the centre in local units.
                float xPosition = Mathf.Sin(intervalDegree * i * Mathf.PI / 180.0f) * this.rates[i];
                float yPosition = Mathf.Cos(intervalDegree * i * Mathf.PI / 180.0f) * this.rates[i];
                vertexPositions[i] = new Vector2(xPosition, yPosition);
            }
            // Triangulatorで多角形を三角形の配列に分割して結果を受け取る
            var tr = new Triangulator(vertexPositions);
            var indices = tr.Triangulate();
            // verticesList keeps the same order as vertexPositions, so the triangle indices from
            // Triangulator point at the right vertices.
            var verticesList = new List<UIVertex>();
            for (int i = 0; i < vertexPositions.Length; ++i)
            {
                var vertex = UIVertex.simpleVert;
                vertex.position = new Vector3(vertexPositions[i].x, vertexPositions[i].y, 0);
                // Every vertex gets the same half-transparent red, so the whole polygon is one
                // flat colour.
                vertex.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
                verticesList.Add(vertex);
            }
            // The VertexHelper is disposed after FillMesh has copied its vertices and indices into
            // m.
            using (var vh = new VertexHelper())
            {
                vh.AddUIVertexStream(verticesList, indices);
                vh.FillMesh(m);
            }
        }
    }
}
