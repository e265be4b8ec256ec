/*
 * Animates a square height field on the y values of a mesh's vertices. FillMap keeps the old field
 * in lastMap, rolls random heights for the border cells of highMap and fills the interior with
 * smooth blends between opposite edges; Update moves each vertex from lastMap toward highMap over
 * secToGenerate seconds, then rolls a new field. The mesh's vertices must follow the grid row by
 * row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class generateSky : MonoBehaviour{
    MeshFilter filter;

    /// <summary>
    /// Nothing checks this; the mesh needs at least gridSize squared vertices or the indexing in
    /// UpdateMesh and Generate fails.
    /// </summary>
    [Tooltip("Tem de ser quadrado (valor tem de ser impar)")]
    [Header("Tamanho do plano do ceu")] public int gridSize = 100;

    [Header("Variaçao de altura ceu")] public float minHigh = -20;
    [Header("Variaçao de altura ceu")] public float maxHigh = 20;

    float[,] highMap;
    float[,] lastMap;
    [Header("Tempo em segundos")] public float secToGenerate;
    float timerToGenerate;


    float[,] XInterpolation;
    float[,] YInterpolation;


    float distanceFactorLeft;
    float distanceFactorRight;

    float bilinearValueLeft;
    float bilinearValueRight;
    List<Vector3> vertex;

    /// <summary>
    /// FillMap runs before Generate so the first shown field is random rather than all zeros.
    /// </summary>
    void Awake(){
        highMap = new float[gridSize, gridSize];
        lastMap = new float[gridSize, gridSize];
        filter = GetComponent<MeshFilter>();
        FillMap();
        Generate();
    }

    void Update(){
        // After a reset UpdateMesh starts again at t 0, which is lastMap, the field just reached,
        // so heights carry on without a jump.
        if (timerToGenerate / secToGenerate >= 1){
            timerToGenerate = 0;
            FillMap();
        }
        else{
            timerToGenerate += Time.deltaTime;
        }

        UpdateMesh();
    }

    void UpdateMesh(){
        // count equals i * gridSize + j, so only y changes; e.g. timer 1.5 with secToGenerate 3
        // puts each vertex halfway between its lastMap and highMap heights.
        vertex = filter.mesh.vertices.ToList();
        int count = 0;
        for (int i = 0; i < gridSize; i++){
            for (int j = 0; j < gridSize; j++){
                vertex[count] = new Vector3(vertex[count].x,
                    Mathf.Lerp(lastMap[i, j], highMap[i, j], timerToGenerate / secToGenerate),
                    vertex[count].z);
                count++;
            }
        }

        filter.mesh.SetVertices(vertex);
    }

    void FillMap(){
        // Clone keeps the outgoing field; a plain assignment would share the array that the next
        // loop overwrites.
        lastMap = (float[,]) highMap.Clone();
        for (int i = 0; i < gridSize; i++){
            for (int j = 0; j < gridSize; j++){
                if (i == 0
                    ||
                    i == gridSize - 1
                    ||
                    j == 0
                    ||
                    j == gridSize - 1){
                    highMap[i, j] = Random.Range(minHigh, maxHigh);
                }
            }
        }

        XInterpolation = (float[,]) highMap.Clone();
        YInterpolation = (float[,]) highMap.Clone();

        for (int i = 1; i < gridSize - 1; i++){
            for (int j = 1; j < gridSize - 1; j++){
                // Weights are 3t^2 - 2t^3 at t = j / gridSize for the right edge and at 1 - t for
                // the left, and they always sum to 1; e.g. gridSize 100, j 25 gives 0.15625 right
                // and 0.84375 left.
                distanceFactorRight = (float) j / gridSize;
                distanceFactorLeft = 1 - distanceFactorRight;

                bilinearValueLeft = -2 *
                                    Mathf.Pow(
                                        distanceFactorLeft,
                                        3
                                    ) +
                                    3 *
                                    Mathf.Pow(
                                        distanceFactorLeft,
                                        2
                                    );

                bilinearValueRight = -2 *
                                     Mathf.Pow(
                                         distanceFactorRight,
                                         3
                                     ) +
                                     3 *
                                     Mathf.Pow(
                                         distanceFactorRight,
                                         2
                                     );
                YInterpolation[i, j] = bilinearValueLeft * highMap[i, 0] + bilinearValueRight * highMap[i, gridSize - 1];
            }
        }

        for (int i = 1; i < gridSize - 1; i++){
            for (int j = 1; j < gridSize - 1; j++){
                distanceFactorRight = (float) j / gridSize;
                distanceFactorLeft = 1 - distanceFactorRight;

                bilinearValueLeft = -2 *
                                    Mathf.Pow(
                                        distanceFactorLeft,
                                        3
                                    ) +
                                    3 *
                                    Mathf.Pow(
                                        distanceFactorLeft,
                                        2
                                    );

                bilinearValueRight = -2 *
                                     Mathf.Pow(
                                         distanceFactorRight,
                                         3
                                     ) +
                                     3 *
                                     Mathf.Pow(
                                         distanceFactorRight,
                                         2
                                     );
                // Indices swapped: cell (j, i) blends the top and bottom border values of column
                // i, weighted by its row j.
                XInterpolation[j, i] = bilinearValueLeft * highMap[0, i] + bilinearValueRight * highMap[gridSize - 1, i];
            }
        }

        for (int i = 1; i < gridSize - 1; i++){
            for (int j = 1; j < gridSize - 1; j++){
                // Interior height is the mean of the row and column blends; border cells keep
                // their random values.
                highMap[i, j] = (XInterpolation[i, j] + YInterpolation[i, j]) / 2;
            }
        }
    }

    void Generate(){
        vertex = filter.mesh.vertices.ToList();
        int count = 0;
        for (int i = 0; i < gridSize; i++){
            for (int j = 0; j < gridSize; j++){
                vertex[count] = new Vector3(vertex[count].x, highMap[i, j], vertex[count].z);
                count++;
            }
        }


        filter.mesh.SetVertices(vertex);
        // Rolls the next field so the first transition starts from the heights just written.
        FillMap();
    }
}
