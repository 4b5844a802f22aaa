-- Sample data for the example and the tests. The dates suit a server date of 2025-11-20 (the stand-in's
-- SIAE_FECHA): period S1 of 2025-2026 is running. Student 245001 (male) is enrolled in it; 245002 (female)
-- is a former student.

INSERT INTO dbo.ConstanciasSIAE (id_constancia, descripcion) VALUES (1, N'Constancia de alumno inscrito');

INSERT INTO dbo.Facultad (id_dependencia, nombre, clave_facultad, lema_facultad)
VALUES ('005', N'Facultad de Ciencias-Exactas', '24MSU0005X', N'Ciencia y servicio');

INSERT INTO dbo.CiclosEscolares (clave_ciclo_escolar, periodo, lema_semestre, inicio_cursos, fin_cursos, inicio_periodo_vacacional, fin_periodo_vacacional, inicio_periodo_vacacional_fin_cursos, fin_periodo_vacacional_fin_cursos) VALUES
('2024-2025', 'S1', N'Año del saber', '2024-08-12', '2024-12-06', '2024-10-31', '2024-11-04', '2024-12-16', '2025-01-06'),
('2024-2025', 'IV', N'Año del saber', '2024-12-09', '2025-01-10', '2024-12-21', '2024-12-25', '2025-01-11', '2025-01-12'),
('2024-2025', 'S2', N'Año del saber', '2025-01-13', '2025-05-30', '2025-04-14', '2025-04-25', '2025-06-09', '2025-08-08'),
('2024-2025', 'VE', N'Año del saber', '2025-06-09', '2025-07-18', '2025-06-28', '2025-06-29', '2025-07-19', '2025-08-08'),
('2025-2026', 'S1', N'Año de la ciencia', '2025-08-11', '2025-12-05', '2025-11-17', '2025-11-18', '2025-12-15', '2026-01-07'),
('2025-2026', 'IV', N'Año de la ciencia', '2025-12-08', '2026-01-09', '2025-12-20', '2025-12-26', '2026-01-10', '2026-01-11'),
('2025-2026', 'S2', N'Año de la ciencia', '2026-01-12', '2026-05-29', '2026-03-30', '2026-04-10', '2026-06-08', '2026-08-07'),
('2025-2026', 'VE', N'Año de la ciencia', '2026-06-08', '2026-07-17', '2026-06-27', '2026-06-28', '2026-07-18', '2026-08-07');

INSERT INTO dbo.Estatus (clave_estatus, nombre) VALUES (1, N'Inscrito'), (2, N'Baja'), (3, N'Egresado');

INSERT INTO dbo.Alumnos (clave_unica, sexo) VALUES (245001, 'M'), (245002, 'F');

INSERT INTO dbo.Carreras (clave_carrera, nombre, clave_grado) VALUES ('ISC', N'Ingeniería en Sistemas Computacionales', 'L');

INSERT INTO dbo.PlanesEstudios (clave_carrera, clave_plan_estudios, minima_aprobatoria, orden_niveles, CreditosObligatorios, CreditosOptativosCursar, TotalCreditos, id_modalidad_planestudios, Area_Especializacion)
VALUES ('ISC', 2017, 6.0, '1-10', 300, 40, 340, 1, 0);

INSERT INTO dbo.Materias (clave_materia, nombre, Nombre_Materia_Constancias, clave_habitat, numero_examenes, nivel) VALUES
(1001, N'Cálculo Diferencial', N'CÁLCULO DIFERENCIAL', 'ISC', 3, 1),
(1002, N'Álgebra Lineal', N'ÁLGEBRA LINEAL', 'ISC', 3, 1),
(1003, N'Programación I', N'PROGRAMACIÓN I', 'ISC', 3, 1),
(2001, N'Cálculo Integral', N'CÁLCULO INTEGRAL', 'ISC', 3, 2),
(2002, N'Programación II', N'PROGRAMACIÓN II', 'ISC', 3, 2),
(2003, N'Física I', N'FÍSICA I', 'ISC', 3, 2),
(3001, N'Estructuras de Datos', N'ESTRUCTURAS DE DATOS', 'ISC', 3, 3),
(3002, N'Probabilidad y Estadística', N'PROBABILIDAD Y ESTADÍSTICA', 'ISC', 3, 3),
(3003, N'Laboratorio de Bases de Datos', N'LABORATORIO DE BASES DE DATOS RELACIONALES Y NO RELACIONALES PARA INGENIERÍA', 'ISC', 3, 3),
(4001, N'Sistemas Operativos', N'SISTEMAS OPERATIVOS', 'ISC', 3, 4),
(9001, N'Taller de Redacción', N'TALLER DE REDACCIÓN', 'ISC', 1, 2),
(9002, N'Ética Profesional', N'ÉTICA PROFESIONAL', 'ISC', 1, 3);

INSERT INTO dbo.MateriasxPlanEstudio (clave_carrera, clave_plan_estudios, clave_materia, Clave_Area_Especializacion, clave_tipo, nivel, creditos) VALUES
('ISC', 2017, 1001, 0, '1', 1, 8),
('ISC', 2017, 1002, 0, '1', 1, 8),
('ISC', 2017, 1003, 0, '1', 1, 10),
('ISC', 2017, 2001, 0, '1', 2, 8),
('ISC', 2017, 2002, 0, '1', 2, 10),
('ISC', 2017, 2003, 0, '1', 2, 8),
('ISC', 2017, 3001, 0, '1', 3, 10),
('ISC', 2017, 3002, 0, '1', 3, 8),
('ISC', 2017, 3003, 0, '1', 3, 10),
('ISC', 2017, 4001, 0, '1', 4, 10),
('ISC', 2017, 9001, 0, '2', 2, 4),
('ISC', 2017, 9002, 0, '2', 3, 4);

INSERT INTO dbo.AlumnosCarreras (clave_unica, clave_carrera, clave_plan_estudios, generacion, Clave_area_especializacion, clave_estatus, clave_grado, activo) VALUES
(245001, 'ISC', 2017, 2024, 0, 1, 'L', 1),
(245002, 'ISC', 2017, 2024, 0, 3, 'L', 0);

INSERT INTO dbo.Kardex (clave_unica, cve_carrera, cve_plan_estudios, generacion, clave_ciclo_escolar, periodo, clave_materia, calificacion, estado_materia) VALUES
(245001, 'ISC', 2017, 2024, '2024-2025', 'S1', 1001, 8.5, 'A'),
(245001, 'ISC', 2017, 2024, '2024-2025', 'S1', 1002, 5.0, 'R'),
(245001, 'ISC', 2017, 2024, '2024-2025', 'S1', 1003, 9.0, 'A'),
(245001, 'ISC', 2017, 2024, '2024-2025', 'IV', 1002, 7.0, 'A'),
(245001, 'ISC', 2017, 2024, '2024-2025', 'S2', 2001, 8.0, 'A'),
(245001, 'ISC', 2017, 2024, '2024-2025', 'S2', 2002, 9.5, 'A'),
(245001, 'ISC', 2017, 2024, '2024-2025', 'S2', 2003, 4.0, 'R'),
(245001, 'ISC', 2017, 2024, '2024-2025', 'S2', 9001, 10.0, 'A'),
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 2003, 6.0, 'A'),
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 3001, 8.0, 'A'),
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 3002, 7.5, 'A'),
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 3003, 5.5, 'R'),
(245002, 'ISC', 2017, 2024, '2024-2025', 'S1', 1001, 9.0, 'A'),
(245002, 'ISC', 2017, 2024, '2024-2025', 'S1', 1002, 9.5, 'A'),
(245002, 'ISC', 2017, 2024, '2024-2025', 'S1', 1003, 10.0, 'A'),
(245002, 'ISC', 2017, 2024, '2024-2025', 'S2', 2001, 8.5, 'A'),
(245002, 'ISC', 2017, 2024, '2024-2025', 'S2', 2002, 9.0, 'A'),
(245002, 'ISC', 2017, 2024, '2024-2025', 'S2', 2003, 9.0, 'A');

INSERT INTO dbo.AlumnosInscripciones (clave_unica, cve_carrera, cve_plan_estudios, generacion, clave_ciclo_escolar, periodo, clave_materia, clave_grupo, id_edo_inscripcion) VALUES
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 3001, 1, 1),
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 3002, 2, 1),
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 3003, 1, 1),
(245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 2003, 3, 1);

INSERT INTO dbo.ProfesoresMateriasHorario (clave_ciclo_escolar, periodo, clave_materia, clave_grupo, clave_materia_estatus, dias, hora_inicio, hora_final, clave_salon) VALUES
('2025-2026', 'S1', 3001, 1, 1, '135', '07:00', '09:00', 'A1'),
('2025-2026', 'S1', 3002, 2, 1, '24', '09:00', '11:00', 'B2'),
('2025-2026', 'S1', 3003, 1, 1, '13', '11:00', '13:00', 'L1'),
('2025-2026', 'S1', 3003, 1, 1, '5', '11:00', '13:00', 'L2'),
('2025-2026', 'S1', 2003, 3, 2, '2', '07:00', '09:00', 'A3'),
('2025-2026', 'S1', 2003, 3, 2, '4', '07:00', '08:00', 'A3');

INSERT INTO dbo.Profesores (rpe_profesor, nombre, apellido_paterno, apellido_materno, abreviatura, sexo)
VALUES (5001, N'María', N'López', N'Hernández', N'Dra.', 'F');

INSERT INTO dbo.AutoridadesCargos (id_autoridad_cargo, nombre_autoridad_cargo) VALUES (9, N'Secretario General');

INSERT INTO dbo.AutoridadesXCargos (id_autoridad_cargo, rpe_profesor, fecha_inicio, fecha_termino) VALUES (9, 5001, '2024-01-01', '2027-12-31');

INSERT INTO dbo.FirmasXCostancia (id_constancia, numero_aparicion, posgrado, id_autoridad_cargo) VALUES (1, 1, 0, 9);
GO
